namespace Brimerel.TriPlusII.Utilities
{
  using System;

  /// <summary>
  /// Represents a class to implement a singleton.
  /// </summary>
  /// <typeparam name="T">Type of the class</typeparam>
  public class Singleton<T> where T : class, new()
  {
    #region Static Fields

    /// <summary>
    /// Stores the instance of the object
    /// </summary>
    private static T _instance;
    #endregion
    #region Constructors

    /// <summary>
    /// Avoids accidental instancation of Singleton objects
    /// </summary>
    //This constructor is added to avoid accidental instancation of Singleton objects.
    //A better and more explicit solution was not found.
    private Singleton()
    {
    }
    #endregion
    #region Properties

    /// <summary>
    /// Gets an instance of the type.  This method will create a new instance if one does not exist or
    /// return the existing instance of the type.
    /// </summary>
    public static T Instance
    {
      // The lock makes the null check and creation atomic, so concurrent first calls still create
      // only one T. Every later access still takes the lock.
      get
      {
        //Ensure thread safety
        lock (typeof(Singleton<T>))
        {
          if (_instance == null)
          {
            // T must have a public parameterless constructor, so code elsewhere can still create
            // extra instances of T directly.
            _instance = new T();
          }
          return _instance;
        }
      }
    }

    #endregion
  }
}

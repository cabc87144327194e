namespace Mivotor.Chromeleon.Data.Cache
{
   /// <summary>
   /// A class defining the exception used when a data vault was not accessed yet.
   /// </summary>
   public class DataVaultNotAccessedYetException : System.Exception
   {
      //--------------------------------------------------------------------------------
      // Construction and Destruction
      //--------------------------------------------------------------------------------
      /// <summary>
      /// Initializes a new instance of the <see cref="DataVaultNotAccessedYetException"/> class.
      /// </summary>
      /// <param name="uri">
      /// The URI of the data vault for which the exception occurred.
      /// </param>
      public DataVaultNotAccessedYetException(System.Uri uri) : base(uri + " not accessed, yet.")
      {
      }
   } // class
} // namespace

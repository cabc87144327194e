/*
 * Base for context data objects that carry a string Id, with a nested event-args type holding its
 * own separate Id. The two Ids are independent, and neither is validated.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  public class ContextDataBase
  {
    private string _id;

    public class ContextEventArgs : EventArgs
    {
      private string _id;

      public string Id
      {
        get
        {
          return _id;
        }
        set
        {
          _id = value;
        }
      }
    }

    public string Id
    {
      get
      {
        return _id;
      }
      set
      {
        _id = value;
      }
    }
  }
}

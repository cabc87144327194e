/*
 * Presentation object that displays an error through an ErrorControl, exposing the caption and
 * message as properties. The factory registers it under the id "error" when the factory is first
 * used. The file also defines the exception that ObjectWithTypeIDClassFactory.CreateObject throws
 * when no registration matches a requested id. That exception keeps the id.
 */
#region using

using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    internal class ErrorObject : DataPresentationObject
    {
        #region Public fields

        /// <summary>
        /// Must equal the id the factory registers, because CreateObject rejects an object whose
        /// ObjectTypeID differs from the requested id.
        /// </summary>
        public const string TypeID = "error";

        #endregion // Public fields

        #region Public properties

        /// <summary>
        /// Created on first access, including reads or writes of ErrorMessage and CaptionText, so
        /// texts can be set before the frame asks for the window.
        /// </summary>
        internal ErrorControl ErrorWindow
        {
            get
            {
                if (m_errorWindow == null)
                {
                    m_errorWindow = new ErrorControl();
                }
                return m_errorWindow;
            }
            set { m_errorWindow = value; }
        }

        /// <summary>
        /// Window of the ErrorObject.
        /// </summary>
        /// <value>The window.</value>
        protected override Control OnGetWindow()
        {
            return ErrorWindow;
        }

        public string ErrorMessage
        {
            get { return ErrorWindow.ErrorMessage; }
            set { ErrorWindow.ErrorMessage = value;}
        }

        public string CaptionText
        {
            get { return ErrorWindow.CaptionText; }
            set { ErrorWindow.CaptionText = value; }
        }

        #endregion // Public properties

        #region Protected properties
        
        /// <summary>
        /// "error"
        /// </summary>
        protected override string ObjectTypeID
        {
            get { return TypeID; }
        }
        #endregion // Protected properties


        #region Private fields

        private ErrorControl m_errorWindow;
        #endregion//Private fields
    }
    #region UnknownObjectTypeIdException Class

    /// <summary>
    /// Is thrown when an unknown TypeId is accessed
    /// </summary>
    public class UnknownObjectTypeIdException : ApplicationException
    {
        #region Public Properties

        /// <summary>
        /// The TypeId that is accessed
        /// </summary>
        public string ObjectTypeId
        {
            get { return m_ObjectTypeId; }
        }
        #endregion//Public Properties

        #region Constructors

        /// <summary>
        /// The message comes from a resource format string with the id inserted, and the id is
        /// stored for code that catches the exception.
        /// </summary>
        public UnknownObjectTypeIdException(string objectTypeId)
            : base(string.Format(Resources.ERR_OBJECT_ID_NOT_FOUND, objectTypeId))
        {
            m_ObjectTypeId = objectTypeId;
        }
        #endregion // Constructors

        #region Private Variables

        private string m_ObjectTypeId;
        #endregion // Private Variables
    }
    #endregion // UnknownObjectTypeIdException Class
}

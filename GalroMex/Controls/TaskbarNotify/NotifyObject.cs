using System;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// One notice of the taskbar pop-up.
    /// </summary>
    public class NotifyObject
    {
        private string message;
        private string title;
        private string imageUri;

        /// <summary>
        /// Text of the notice.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Title of the notice.
        /// </summary>
        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// Pack path of the notice's image.
        /// </summary>
        public string ImageUri
        {
            get { return imageUri; }
        }

        /// <summary>
        /// Stores the notice's text, title and image.
        /// </summary>
        public NotifyObject(string message, string title, string imageUri)
        {
            this.message = message;
            this.title = title;
            this.imageUri = imageUri;
        }

        /// <summary>
        /// The text of the notice, shown as its link.
        /// </summary>
        public override string ToString()
        {
            return message;
        }
    }
}

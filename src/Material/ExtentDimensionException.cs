using System;

namespace EldaVan.Material
{
    class ExtentDimensionException : Exception
    {
        private string _msg;

        public ExtentDimensionException(string message)
        {
            Message = message;
        }

        /// <summary>
        /// This hides Exception.Message, so code reading through an Exception reference gets the
        /// base message.
        /// </summary>
        public new string Message
        {
            get { return _msg; }
            private set { _msg = value; }
        }
    }
}

using System;

namespace EldaVan.Material
{
    class ExtentDimensionException : Exception
    {
        private string _msg;

        public ExtentDimensionException(string message) : base(message)
        {
            Message = message;
        }

        /// <summary>
        /// This hides Exception.Message; the base holds the same message.
        /// </summary>
        public new string Message
        {
            get { return _msg; }
            private set { _msg = value; }
        }
    }
}

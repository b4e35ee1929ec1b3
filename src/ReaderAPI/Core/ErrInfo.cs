/*
 * Pairs an error code with its message text. BaseReader.TrigerApiException passes one to
 * OnApiException handlers, and both values can be replaced through properties.
 */
namespace ReaderAPI.Core
{
    internal class ErrInfo
    {
        private string errCode;

        public string ErrCode
        {
            get { return errCode; }
            set { errCode = value; }
        }
        
        private string errMsg;

        public string ErrMsg
        {
            get { return errMsg; }
            set { errMsg = value; }
        }

        public ErrInfo(string errCode, string errMsg)
        {
            this.errCode = errCode;
            this.errMsg = errMsg;
        }
    }
}

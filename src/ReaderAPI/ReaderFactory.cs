/*
 * Maps a protocol name to a new protocol-specific Reader built for the given reader name;
 * CommonReader passes ProtocolVersion names through ToString(). A name that matches no case
 * returns null. The name "YWG" selects the VALLEZO reader.
 */
using System;

namespace ReaderAPI
{
    using ReaderAPI.Protocol.GRP;
    using ReaderAPI.Protocol.GXP;

    using ReaderAPI.Protocol.CRP;
    using ReaderAPI.Protocol.LRP;
    using ReaderAPI.Protocol.DORMEZO;
    using ReaderAPI.Protocol.VALLEZO;

    /**
     * @className：ReaderFactory.cs
     * @description：Reader工厂类
     */    
   class ReaderFactory
   {
        /**
         * 创建Reader
         */ 
        public static IReader CreateReader(string protocol, string readerName)
        {
            // Stays null for names with no case, such as "Unknown" or "ISO180006B"; Connect's
            // search loop skips these.
            IReader reader=null;
            try
            {
                switch(protocol)
                {
                    case "CRP":
                        reader=new ReaderAPI.Protocol.CRP.Reader(readerName);
                    break;
                    case "LRP":
                        reader=new ReaderAPI.Protocol.LRP.Reader(readerName);
                        break;                                       
                    case "GRP":
                        reader=new ReaderAPI.Protocol.GRP.Reader(readerName);
                    break;  
                    case "GXP":
                        reader=new ReaderAPI.Protocol.GXP.Reader(readerName);
                    break;
                    case "DORMEZO":
                        reader=new ReaderAPI.Protocol.DORMEZO.Reader(readerName);
                    break;
                    case "YWG":
                        reader=new ReaderAPI.Protocol.VALLEZO.Reader(readerName);
                        break;
                    case "PRP":
                        reader=new ReaderAPI.Protocol.PRP.Reader(readerName);
                        break;
                    case "DRP":
                        reader=new ReaderAPI.Protocol.DRP.Reader(readerName);
                        break;
                }
            }
            catch (Exception e)
            {
                // An exception from a reader constructor reaches the caller, so Connect's search
                // stops at that constructor instead of trying the next protocol.
                throw e;
            }
            return reader;
        }
   }
}

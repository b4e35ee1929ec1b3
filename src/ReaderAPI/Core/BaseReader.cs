/*
 * Owns one reader connection. A port comes either from the caller or from the config file entry
 * for the reader name. Connect then picks a transport by port type and a decoder by protocol
 * version, opens the port and subscribes to its events. It starts the receive thread and sends the
 * protocol's connect message. Send hands messages to that transport, and received messages, raw
 * buffers and link breaks are forwarded to the public events. Disconnect undoes these steps and
 * sets the transport to null, which IsConnected and Dispose both check.
 */
using System;
using System.Linq;
using System.Threading;

namespace ReaderAPI.Core
{
    internal abstract class BaseReader : IDisposable
    {
        #region External parameters

        public string ReaderName = "Reader1";
        public ProtocolVersion ProtocolVer = ProtocolVersion.Unknown;

        #endregion

        #region Internal parameters

        /// <summary>
        /// Created in Connect and set to null in Disconnect. The public state checks all depend on
        /// whether it is null.
        /// </summary>
        protected ICommunication iComm;
        /// <summary>
        /// Must be set before Connect is called. Its Port selects the transport and its ConnStr is
        /// what gets opened.
        /// </summary>
        public IPort CommPort;
        private System.Net.Sockets.Socket server;
        
        private bool isExistReaderConfig = true;
        #endregion

        #region Event

        /// <summary>
        /// Event, this event will trigger after receiving all messages from the reader
        /// </summary>
        public event MessageNotificationReceivedHandle OnMessageNotificationReceived;

        /// <summary>
        /// Event, this event will trigger when API meet some abnormal situations
        /// </summary>
        public static event ApiExceptionHandle OnApiException;

        /// <summary>
        /// Event, this event will trigger after receiving all unrecognized message from the reader
        /// </summary>
        public event BufferReceivedHandle OnBufferReceived;

        /// <summary>
        /// Static, like OnApiException, so one subscription receives reports from every reader
        /// instance.
        /// </summary>
        public static event ErrorMessageHandle OnErrorMessage;

        /// <summary>
        /// Event, this event will trigger when the link to the reader breaks (not on Disconnect)
        /// </summary>
        public event CommonReader.BrokenNetworkHandle OnBrokenNetwork;

        #endregion

        public bool IsConnected {
            get
            {
                bool bIsConnected = false;
                // Reads false before the first Connect and after Disconnect, because iComm is null
                // then.
                if (iComm != null)
                {
                    bIsConnected = iComm.isConnected;
                }

                return bIsConnected;
            }
        }

        #region Constructor

        public BaseReader()
        {
        }

        public BaseReader(string readerName, IPort commPort)
        {
            ReaderName = readerName;
            CommPort = commPort;
        }

        /// <summary>
        /// Looks the name up in the config file. If no entry is found, ProtocolVer stays Unknown
        /// and CommPort stays null, so a later Connect returns false.
        /// </summary>
        public BaseReader(string readerName)
        {
            ReaderName = readerName;

            #region read config.xml

            ConfigFile cfgFile = new ConfigFile();
            ConfigFileItem cfgItem = cfgFile.FindReaderItem(ReaderName);
            if (cfgItem != null)
            {
                // Enum.Parse throws if the stored protocol or port type text is not a member name.
                ProtocolVer = (ProtocolVersion)Enum.Parse(typeof(ProtocolVersion), cfgItem.Protocol);
                PortType commPortType = (PortType)Enum.Parse(typeof(PortType), cfgItem.PortType);
                if (commPortType == PortType.TcpClient)
                {
                    CommPort = new TcpClientPort(cfgItem.ConnStr);
                }
                else if (commPortType == PortType.RS232)
                {
                    // An RS232 entry flagged as RS485 gets an Rs485Port with its bus address
                    // parsed as a byte. byte.Parse throws for text outside 0 to 255.
                    if (cfgItem.isRs485)
                    {
                        CommPort = new Rs485Port(cfgItem.ConnStr, byte.Parse(cfgItem.address));
                    }
                    else
                    {
                        CommPort = new Rs232Port(cfgItem.ConnStr);
                    }

                }
                else if (commPortType == PortType.USBClient)
                {
                    CommPort = new USBClientPort(cfgItem.ConnStr);
                }


            }

            #endregion
        }

        #endregion

        #region Public method

        /// <summary>
        /// connect to reader with already know port type.
        /// </summary>
        /// <returns>bool, true: Connection success; false: Connection failed</returns>
        public bool Connect()
        {
            #region Communication initialize

            try
            {
                // A null CommPort throws here inside the try, so Connect logs it and returns
                // false.
                switch (CommPort.Port)
                {
                    case PortType.RS232:
                        iComm = new Communication.RS232();
                        break;
                    case PortType.TcpClient:
                        iComm = new Communication.TcpClient();
                        break;
                    case PortType.USBClient:
                        iComm = new Communication.USBClient();
                        break;
                    // An unlisted port type leaves iComm as it was. If it is still null, Connect
                    // returns false below.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Fatal(ex.Message);
                return false;
            }

            #endregion

            #region ProtocolProcessor initialize

            if (iComm != null)
            {
                // The decoder must be set before the receive thread starts, because incoming bytes
                // are parsed through iProcess.
                switch (ProtocolVer)
                {
                    case ProtocolVersion.CRP:
                        iComm.iProcess = new Protocol.CRP.Decode();
                        break;
                    case ProtocolVersion.LRP:
                        iComm.iProcess = new Protocol.LRP.Decode();
                        break;
                    case ProtocolVersion.GRP:
                        iComm.iProcess = new Protocol.GRP.Decode();
                        break;
                    case ProtocolVersion.GXP:
                        iComm.iProcess = new Protocol.GXP.Decode();
                        break;
                    case ProtocolVersion.DORMEZO:
                        iComm.iProcess = new Protocol.DORMEZO.Decode();
                        break;
                    case ProtocolVersion.YWG:
                        iComm.iProcess = new Protocol.VALLEZO.Decode();
                        break;
                    case ProtocolVersion.PRP:
                        iComm.iProcess = new Protocol.PRP.Decode();
                        break;
                    case ProtocolVersion.DRP:
                        iComm.iProcess = new Protocol.DRP.Decode();
                        break;
                    default:
                        break;
                }
                #endregion

                try
                {
                    // Handlers are attached and the thread started only after Open succeeds. A
                    // failed open returns false with nothing subscribed.
                    if (iComm.Open(CommPort.ConnStr))
                    {
                        #region event register
                        iComm.OnMsgReceived += iConn_OnMsgReceived;
                        iComm.OnBuffReceived += iConn_OnBuffReceived;
                        iComm.OnBroken += iConn_OnBroken;
                        // start read data fro port
                        iComm.threadProcess = new Thread(iComm.process);
                        iComm.threadProcess.Start();
                        #endregion

                        #region Send connect message to reader
                        if (iComm.iProcess.ConnectMessage != null)
                        {
                            IMessage connMsg = iComm.iProcess.ConnectMessage;
                            // The connect message waits up to 500 ms for a reply. Its result is
                            // ignored, so Connect returns true once the port is open.
                            Send(connMsg, 500);
                        }
                        #endregion

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ProtocolVer.ToString() + ":" + ex.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// disconnect with the reader
        /// </summary>
        public void Disconnect()
        {
            #region Send disconnect message to reader

            // Sets isConnected to false first, so IsConnected reads false while the disconnect
            // message is sent with a 500 ms wait.
            if (iComm != null && iComm.iProcess.DisconnectMessage != null)
            {
                iComm.isConnected = false;
                IMessage discMsg = iComm.iProcess.DisconnectMessage;
                Send(discMsg, 500);
            }

            #endregion

            #region Close connection and unregister events

            if (iComm != null)
            {
                iComm.Close();
                // Handlers are detached after Close, so no later callback reaches this reader's
                // events.
                iComm.OnMsgReceived -= iConn_OnMsgReceived;
                iComm.OnBuffReceived -= iConn_OnBuffReceived;
                iComm.OnBroken -= iConn_OnBroken;
            }

            #endregion

            #region Kill the data receiving thread

            // Any exception from Abort is swallowed, so Disconnect still finishes and clears
            // iComm.
            if (iComm != null && iComm.threadProcess != null && iComm.threadProcess.ThreadState != ThreadState.Stopped)
            {
                try
                {
                    iComm.threadProcess.Abort();
                }
                catch
                {
                }
            }

            #endregion
            iComm = null;
        }

        /// <summary>
        /// Send message to reader
        /// </summary>
        /// <param name="msg">the sending message</param>
        /// <returns>bool, true: send success; false: send failed</returns>
        public bool Send(byte[] msg)
        {
            // Succeeds only when there is a transport and the whole buffer is written. A partial
            // write returns false.
            if (iComm == null || msg == null)
            {
                return false;
            }

            if (iComm.Send(msg) != msg.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Send message to reader
        /// </summary>
        /// <param name="msg">the interface of message</param>
        /// <returns>bool, true: send success; false: send failed</returns>
        public virtual bool Send(IMessage msg)
        {
            if (msg == null)
            {
                return false;
            }

            try
            {
                // The executing handlers run before the connection check, so they also fire when
                // not connected. An exception from a handler stops the send and returns false.
                msg.TrigerOnExecuting(this);
            }
            catch (Exception ex)
            {
                Log.Error("LRP:" + ex.Message);
                return false;
            }

            if (iComm == null)
            {
                return false;
            }

            // The wait time comes from the message itself. The overload with a timeout writes it
            // there first.
            bool isSuccess = iComm.Send(msg, msg.Timeout);

            // Runs whether or not the send succeeded, but not when iComm was null.
            msg.TrigerOnExecuted(this);

            return isSuccess;
        }

        /// <summary>
        /// Send message to reader
        /// </summary>
        /// <param name="msg">the interface of message</param>
        /// <param name="timeout">the waiting time for the answering message</param>
        /// <returns>bool, true: send success; false: send failed</returns>
        public bool Send(IMessage msg, int timeout)
        {
            // The new timeout stays on the message for any later send of the same instance.
            msg.Timeout = timeout;
            return Send(msg);
        }



        public void Dispose()
        {
            // Disconnect sets iComm to null, so a second Dispose does nothing.
            if (iComm != null)
            {
                Disconnect();
            }
        }

        #endregion

        #region Event callback

        private void iConn_OnMsgReceived(IMessageNotification e)
        {
            if (OnMessageNotificationReceived != null)
            {
                OnMessageNotificationReceived(this, e);
            }
        }

        protected internal static void TrigerApiException(ErrInfo e)
        {
            if (OnApiException != null)
            {
                OnApiException(e);
            }
        }

        private void iConn_OnBuffReceived(byte[] e)
        {
            if (OnBufferReceived != null)
            {
                OnBufferReceived(this, e);
            }
        }

        private void iConn_OnBroken(string errInfo)
        {
            if (OnBrokenNetwork != null)
            {
                // Handlers receive the reader's name and the error text, not the reader object.
                OnBrokenNetwork(ReaderName, errInfo);
            }
        }

        public static void TrigerErrorMessage(IMessageNotification e)
        {
            if (OnErrorMessage != null)
            {
                OnErrorMessage(e);
            }
        }

        #endregion
    }
}

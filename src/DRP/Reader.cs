/*
 * Adapts the shared reader base to the DRP protocol behind the IReader interface. The named
 * constructors subscribe to decoded notifications and, when a handler is attached, raise
 * OnTagDataReceived with the TID of each TagMsg. ReadTag sends one ReadTag request and returns its
 * reply data. Connect, Disconnect and Stop turn exceptions from the base class into an error
 * string instead of throwing.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DRP
{
    partial class Reader : BaseReader, IReader
    {

        /// <summary>
        /// This constructor does not subscribe to notifications, so an instance built with it
        /// raises no tag events.
        /// </summary>
        public Reader()
        {

        }
        public Reader(String readerName, IPort commPort)
            : base(readerName, commPort)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        public Reader(String readerName)
            : base(readerName)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            if (msg is TagMsg)
            {
                TagMsg tagmsg = (TagMsg)msg;
                Console.WriteLine("收到高频标签回调...");
                if (this.OnTagDataReceived != null)
                {
                    // Only the TID is filled in, and the event receives the name of the reader
                    // that delivered the notification.
                    RxdTagData tagInfo = new RxdTagData();
                    tagInfo.TID = tagmsg.Tid;
                    if (this.OnTagDataReceived != null) this.OnTagDataReceived(reader.ReaderName, tagInfo);
                }
            }
        }
        public bool Connect(out string errStr)
        {
            errStr = "";
            try
            {
                this.Connect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }

            // Success is judged by the connection state after the attempt, not by the absence of
            // an exception.
            return this.IsConnected;
        }

        public void Disconnect(out string errStr)
        {
            errStr = "";
            try
            {
                this.Disconnect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }

        }

        ~Reader()
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            this.OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);

        }

        public event TagDataReceivedHandle OnTagDataReceived;

        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";
            // The request body is fixed at address 0x00 and count 0x04; UserData then reads the
            // reply bytes held by msg.
            ReadTag msg = new ReadTag(0x00, 0x04);
            msg.IsReturn = true;
            if (this.Send(msg))
            {
                RxdTagData data = new RxdTagData();
                data.UserData = msg.UserData;
                return data;
            }
            // A failed send returns null with errStr left empty.
            return null;
        }

        /// <summary>
        /// Stop disconnects, so it returns true when the link is down afterwards.
        /// </summary>
        public bool Stop(out string errStr)
        {
            errStr = "";
            try
            {
                this.Disconnect();
            }
            catch (Exception oe)
            {
                errStr = oe.Message;
            }
            return !this.IsConnected;
        }

        InventoryParam inventoryparam = new InventoryParam();
        public InventoryParam inventoryParam
        {
            get
            {
                return inventoryparam;
            }
            set
            {
                inventoryparam = value;
            }
        }

        public byte Group
        {
            get
            {
                // Always 0; the setter discards its value.
                return 0x00;
            }
            set
            {

            }
        }

        /// <summary>
        /// The explicit IReader members forward to the base class members of the same name.
        /// </summary>
        IPort IReader.CommPort
        {
            get
            {
                return CommPort;
            }
            set
            {
                CommPort = value;
            }
        }

        bool IReader.IsConnected
        {
            get { return this.IsConnected; }
        }

        ProtocolVersion IReader.ProtocolVer
        {
            get
            {
                return ProtocolVer;
            }
            set
            {
                ProtocolVer = value;
            }
        }

        string IReader.ReaderName
        {
            get
            {
                return ReaderName;
            }
            set
            {
                ReaderName = value;
            }
        }
    }
}

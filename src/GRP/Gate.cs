using System.Net.Sockets;
using ReaderAPI;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;
using ReaderAPI.Protocol.GRP;
using ReaderAPI.Protocol.CRP;
using ReaderAPI.Protocol.LRP;
using ReaderAPI.Protocol.DORMEZO;


namespace ReaderAPI.Protocol.GRP
{
    internal class Gate : BaseReader
    {   
        public Gate()
        {
        }

        /// <summary>
        /// Only the named constructors subscribe the handler, so a Gate built with no arguments
        /// ignores notifications.
        /// </summary>
        public Gate(string readerName)
            : base(readerName)
        {
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        public Gate(string gateName, IPort commPort)
            : base(gateName, commPort)
        {
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// Handles every notification raised by this reader, choosing by runtime type. Only the
        /// first matching branch runs.
        /// </summary>
        private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {  
            if (msg is Gate_TriggerRxdDataState)
            {
                Gate_TriggerRxdDataState gate_TriggerRxdDataState = msg as Gate_TriggerRxdDataState;
            }
            else if (msg is Gate_RxdTagData)
            {
                Gate_RxdTagData gate_RxdTagData = msg as Gate_RxdTagData;
            }
            else if (msg is Gate_RxdBufData)
            {
                Gate_RxdBufData gate_RxdBufData = msg as Gate_RxdBufData;

                // Copies the buffered tag fields into a new record, one field at a time.
                Gate_RxdBuffData gate_RxdBuffData = new Gate_RxdBuffData();
                gate_RxdBuffData.Antenna = gate_RxdBufData.ReceivedMessage.Antenna;
                gate_RxdBuffData.EPC = gate_RxdBufData.ReceivedMessage.EPC;
                gate_RxdBuffData.RSSI = gate_RxdBufData.ReceivedMessage.RSSI;
                gate_RxdBuffData.Chanel = gate_RxdBufData.ReceivedMessage.Chanel;
                gate_RxdBuffData.PC = gate_RxdBufData.ReceivedMessage.PC;
                gate_RxdBuffData.Time = gate_RxdBufData.ReceivedMessage.Time;
                gate_RxdBuffData.InOutState = gate_RxdBufData.ReceivedMessage.InOutState;
                gate_RxdBuffData.TagNUM = gate_RxdBufData.ReceivedMessage.TagNUM;

                Send(gate_RxdBufData);
            }
            else if (msg is Gate_RxdGpiTriggerState)
            {
                Gate_RxdGpiTriggerState gate_RxdGpiTriggerState = msg as Gate_RxdGpiTriggerState;
            }
            else if (msg is Gate_RxdIrTriggerState)
            {
                Gate_RxdIrTriggerState gate_RxdIrTriggerState = msg as Gate_RxdIrTriggerState;
            }
            else if (msg is Gate_RxdInOutResult)
            {
                Gate_RxdInOutResult gate_RxdInOutResult = msg as Gate_RxdInOutResult;
            }
            else if (msg is Gate_PassingMessages)
            {
                Gate_PassingMessages gate_PassingMessages = msg as Gate_PassingMessages;
               
                // The wrapped frame is decoded using its MType. If the result matches none of the
                // types below, nothing happens.
                IMessageNotification subMsg = Decode.ParseSubMessageNotification(gate_PassingMessages.ReceivedMessage.MessageFrame,gate_PassingMessages.ReceivedMessage.MType);
                if (subMsg is MsgRxdTagData)
                {
                    RxdTagData dinfo = new RxdTagData();
                    MsgRxdTagData msgData = subMsg as MsgRxdTagData;

                    dinfo.Antenna = msgData.ReceivedMessage.Antenna;
                    dinfo.EPC = msgData.ReceivedMessage.EPC;
                    dinfo.RSSI = msgData.ReceivedMessage.RSSI;
                    dinfo.TID = msgData.ReceivedMessage.TID;
                    dinfo.UserData = msgData.ReceivedMessage.UserData;
                }
                if (subMsg is RxdRealTimeInventory)
                {
                    RxdTagData dinfo = new RxdTagData();
                    RxdRealTimeInventory rtInfo = subMsg as RxdRealTimeInventory;
                    // The inner antenna index is raised by one, so 0 becomes 1. The byte cast
                    // wraps 255 to 0.
                    dinfo.Antenna = (byte)(rtInfo.ReceivedMessage.Antenna + 1);
                    dinfo.EPC = rtInfo.ReceivedMessage.EPC;
                    dinfo.RSSI = rtInfo.ReceivedMessage.RSSI;
                    
                }
                if (subMsg is MsgTagInventory)
                {
                    // Inventory frames of 8 bytes or fewer are dropped before any field is read.
                    if (subMsg.ReceivedData.Length<=8)
                    {
                        return;
                    }
                    RxdTagData dinfo = new RxdTagData();
                    MsgTagInventory msgData = subMsg as MsgTagInventory;
                    dinfo.Antenna = msgData.ReceivedMessage.Antenna;
                    dinfo.EPC = msgData.ReceivedMessage.EPC;
                    dinfo.RSSI = msgData.ReceivedMessage.RSSI;
                    dinfo.TID = msgData.ReceivedMessage.TID;
                }
            }
            else if (msg is Gate_CtrbLinkConfirm)
            {
                // Only a link confirmation of exactly 10 bytes is answered. Any other length is
                // ignored, and no reply is sent.
                if (msg.ReceivedData.Length!=10)
                {
                    return;
                }
                Gate_CtrbLinkConfirm gate_CtrbLinkConfirm = msg as Gate_CtrbLinkConfirm;
                // The reply echoes the request's serial number so the gate can match it to its
                // request. IsReturn is set to false on the outgoing frame.
                Gate_CtrbLinkConfirm link = new Gate_CtrbLinkConfirm(gate_CtrbLinkConfirm.ReceivedMessage.SerialNumber);
                link.IsReturn = false;
                Send(link);
            }
        }
        
        /// <summary>
        /// The finalizer removes the handler so the subscription does not outlive this instance.
        /// </summary>
        ~Gate()
        {
            OnMessageNotificationReceived -= Reader_OnMessageNotificationReceived;
        }        
    }
}

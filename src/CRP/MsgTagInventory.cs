/*
 * Builds inventory start requests. MsgTagInventory's body begins with an antenna byte and a loop
 * flag, followed by optional fields in a fixed order. These are 0x01 with a two-byte length and
 * select data, 0x02 with two TID bytes, 0x03 with three user-data bytes, and, in the
 * three-argument form, 0x0a with a two-byte antenna value. Msg6BTagInventory sends the antenna,
 * 0x01 and a user-data flag, adding three bytes when user data is requested. Unlike the config
 * messages, their StatusCode keeps the stored value instead of returning Timeout when no reply
 * data exists.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgTagInventory : BaseMessage
    {
        public MsgTagInventory()
        {
            int msgLen = 2;
            msgBody = new byte[msgLen];
            
            // Antenna byte 0x01 and loop flag 1, with no optional fields.
            msgBody[0] = 0x01;
            msgBody[1] = 0x01;
        }

        public MsgTagInventory(ScanTagParameter param)
        {
            int msgLen = 2;
            //选择标签参数（可选）
            if (param.SelectTagParameter!=null)
            {
                // The 5 counts the two header bytes, the 0x01 tag and the two length bytes, and
                // the select data follows. With 6 select bytes plus the TID and user fields, the
                // body is 5 + 6 + 3 + 4 = 18 bytes.
                msgLen = 5 + param.SelectTagParameter.Length;
            }

            // Each optional field reserves its tag byte plus its fixed value size: 2 for TID and 3
            // for user data.
            if (param.TidParameter != null)
                msgLen += 3;

            if (param.UserDataParameter != null)
                msgLen += 4;
            msgBody = new byte[msgLen];

            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)(param.IsLoop ? 1 : 0);

            int i = 2;
            if (param.SelectTagParameter != null)
            {
                msgBody[i] = 0x01;
                i++;
                // Only the low 16 bits of the select length are sent, high byte first.
                msgBody[i] = (byte)((param.SelectTagParameter.Length) >> 8);
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length) & 0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }
            if (param.TidParameter != null)//tid
            {
                msgBody[i] = 0x02;
                i++;
                // TidParameter must hold at least two bytes and UserDataParameter at least three.
                // Only those leading bytes are copied, and shorter arrays make Array.Copy throw.
                Array.Copy(param.TidParameter, 0, msgBody, i, 2);
                i += 2;
            }
            if (param.UserDataParameter != null)//用户区
            {
                msgBody[i] = 0x03;
                i++;
                Array.Copy(param.UserDataParameter, 0, msgBody, i, 3);
                i += 3;
            }
        }

        public MsgTagInventory(ScanTagParameter param,ushort exAnts)
        {
            // The base length of 5 covers the two header bytes and the trailing three-byte 0x0a
            // field, so the optional fields add the same sizes as in the two-argument form.
            int msgLen = 5;
            //选择标签参数（可选）
            if (param.SelectTagParameter != null)
            {
                msgLen += 3+ param.SelectTagParameter.Length;
            }

            //tid标签参数
            if (param.TidParameter != null)
                msgLen += 3;

            //用户区标签参数
            if (param.UserDataParameter != null)
                msgLen += 4;

            msgBody = new byte[msgLen];

            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)(param.IsLoop ? 1 : 0);

            int i = 2;

            if (param.SelectTagParameter!=null)
            {
                msgBody[i] = 0x01;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length )>> 8);
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length) & 0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody,i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }

            if (param.TidParameter != null)//tid
            {
                msgBody[i] = 0x02;
                i++;
                Array.Copy(param.TidParameter, 0, msgBody,i, 2);
                i += 2;
            }
            if (param.UserDataParameter != null)//用户区
            {
                msgBody[i] = 0x03;
                i++;
                Array.Copy(param.UserDataParameter, 0, msgBody, i, 3);
                i += 3;
            }
            //exAnts
            msgBody[i]=0x0a;
            i++;
            // The extra antenna value is written high byte first, so 0x0102 is sent as 0A 01 02.
            msgBody[i++] = (byte)((exAnts >> 8) & 0xff);
            msgBody[i++] = (byte)((exAnts) & 0xff);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Without reply data, the previously stored statusCode is returned unchanged
                // rather than Timeout.
                if (rxData != null)
                {
                    if (this.ReceivedMessage.ConfigResult == 0x00)
                        statusCode = MsgStatusCode.Success;
                    else
                        statusCode = MsgStatusCode.Failed;
                }
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    return this.buff[0];
                }
            }
        }
    }

    class Msg6BTagInventory : BaseMessage
    {
        public Msg6BTagInventory()
        {
            // Antenna byte 0xff, then 0x01 and a zero user-data flag.
            msgBody = new byte[3];

            msgBody[0] = 0xff;
            msgBody[1] = 0x01;
            msgBody[2] = 0x00;   
        }

        public Msg6BTagInventory(ScanTagParameter param)
        {
            int msgLen = 3;
            if (param.UserDataParameter != null)
                msgLen += 3;
            
            msgBody = new byte[msgLen];

            // The third byte stays 0 from array creation unless user data is requested.
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = 0x01;
            //用户区标签参数
            if (param.UserDataParameter != null)
            {
                // With user data, the flag and the next byte are 0x01, followed by
                // UserDataParameter[1] and [2]. Element 0 is not sent, but the array still needs
                // at least three bytes.
                msgBody[2] = 0x01;
                msgBody[3] = 0x01;
                msgBody[4] = param.UserDataParameter[1];
                msgBody[5] = param.UserDataParameter[2];
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // As in MsgTagInventory, no reply data leaves statusCode as stored.
                if (rxData != null)
                {
                    if (this.ReceivedMessage.ConfigResult == 0x00)
                        statusCode = MsgStatusCode.Success;
                    else
                        statusCode = MsgStatusCode.Failed;
                }
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    return this.buff[0];
                }
            }
        }
    }
}

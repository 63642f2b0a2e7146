/*
 * Exposes the header fields of a request and a reply as flat properties over a private ReqMtPdu
 * and ResMtPdu of its own. The request identifiers and the timer are writable and go straight into
 * the request object. Command, subcommand, Dl and every reply field are read-only here. These two
 * objects are separate from the ReqPdu and ResPdu that each command class holds.
 */
namespace SlmpClient
{
    public class SlmpPdu
    {
        //要求指令
        private ReqMtPdu reqMtPdu = new ReqMtPdu();
        //応答指令
        private ResMtPdu resMtPdu = new ResMtPdu();

        //リクエスト電文
        public ushort ReqFType
        {
            get { return reqMtPdu.FType; }
        }
        public ushort ReqSerialNo
        {
            get { return reqMtPdu.SerialNo; }
            set
            {
                reqMtPdu.SerialNo = value;
            }
        }
        public byte ReqNetNo
        {
            get { return reqMtPdu.NetNo; }
            set
            {
                reqMtPdu.NetNo = value;
            }
        }
        public byte ReqNodeNo
        {
            get { return reqMtPdu.NodeNo; }
            set
            {
                reqMtPdu.NodeNo = value;
            }
        }
        public ushort ReqDstProcNo
        {
            get { return reqMtPdu.DstProcNo; }
            set
            {
                reqMtPdu.DstProcNo = value;
            }
        }
        public ushort ReqDl
        {
            // Reflects the request's Dl, which changes only when that object's ReqData is
            // assigned. ReqData itself is not exposed by this class.
            get { return reqMtPdu.Dl; }
        }
        public ushort ReqTimer
        {
            get { return reqMtPdu.Timer; }
            set
            {
                reqMtPdu.Timer = value;
            }
        }
        public ushort ReqCommand
        {
            get { return reqMtPdu.Command; }
        }
        public ushort ReqSubCommand
        {
            get { return reqMtPdu.SubCommand; }
        }

        //応答電文
        public ushort ResFType
        {
            get { return resMtPdu.FType; }
        }
        public ushort ResSerialNo
        {
            get { return resMtPdu.SerialNo; }
        }
        public byte ResNetNo
        {
            get { return resMtPdu.NetNo; }
        }
        public byte ResNodeNo
        {
            get { return resMtPdu.NodeNo; }
        }
        public ushort ResDstProcNo
        {
            get { return resMtPdu.DstProcNo; }
        }
        public ushort ResDl
        {
            get { return resMtPdu.Dl; }
        }
    }
}

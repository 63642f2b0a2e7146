/*
 * Shares one PLC connection at a time among all callers: it finds CPUs over Ethernet and USB,
 * reads and writes their devices, and sends SLMP frames over that connection. The constructor
 * creates every wrapper object and binds the CPU, device and special-unit objects to one of two
 * communication objects. Objects without the W suffix serve non-iQR CPUs; the W objects serve iQR
 * CPUs. Each public read or write takes lockObj, opens the caller's CPU unless SocketOpenManual is
 * set, and then sends the request. nowOpenCpuInfo records the open CPU, so a repeat open for the
 * same non-null product number costs nothing. Search runs SearchThread on a new thread, which
 * collects CPUs, fills in type, product number and link slave details, and then swaps the finished
 * list into foundCpuList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using EZSocketWrapper;
using System.Linq;

namespace EZSocket
{
    /// <summary>
    /// Callers normally reach this through Instance. All requests pass through the same two
    /// communication objects, so one lock serialises open, close, search and device access.
    /// </summary>
    public class EZSocketManager
    {
        #region Define
        /// <summary>
        /// Search timeout passed to SearchCpuListOnEther on both communication objects.
        /// </summary>
        private const int SearchTimeOutTime = 1000;
        private const int ReadWriteWordMax = 480;
        /// <summary>
        /// Upper bound on the SLMP response size used before GetSLMPData; a larger reported size is
        /// cut to this value.
        /// </summary>
        private const int ReceiveBufferSize = 975;
        #endregion // Define

        #region Field
        /// <summary>
        /// Created lazily by Instance; the constructor is public, so callers can also create
        /// separate managers.
        /// </summary>
        private static EZSocketManager instance;

        /// <summary>
        /// Paired fields: the non-W object is chosen when SeriesType is not Iqr (or IsIQR is
        /// false), and the W object otherwise.
        /// </summary>
        private ESWCommunication eswComm;
        private ESWCommunicationW eswCommW;
        private ESWCpuSystem eswCpuSys;
        private ESWCpuSystemW eswCpuSysW;
        private ESWSystem eswSys;
        private ESWSystemW eswSysW;
        private ESWDeviceBlock eswDevBlk;
        private ESWDeviceBlockW eswDevBlkW;
        private ESWDeviceRandomW eswDevRndW;

        /// <summary>
        /// Used only by the SLMP methods. AllAttach binds it to eswCommW, so SLMP frames travel
        /// over the iQR communication object.
        /// </summary>
        private ESWSpecialUnitW eswSpuW;

        /// <summary>
        /// C# lock is reentrant on the owning thread. Public methods that already hold it can
        /// therefore call EZSocketOpen and EZSocketClose, which take it again, without blocking
        /// themselves.
        /// </summary>
        private object lockObj = new object();

        private Thread searchThread;
        /// <summary>
        /// Starts empty. SearchThread replaces the whole reference rather than editing it, so
        /// readers see either the previous result or a complete new one.
        /// </summary>
        private List<CPUINFO> foundCpuList = new List<CPUINFO>();
        /// <summary>
        /// Null when no connection is recorded. It is set only after a successful open through
        /// EZSocketOpen and cleared by every EZSocketClose.
        /// </summary>
        private CPUINFO nowOpenCpuInfo = null;
        #endregion // Field

        #region Constructor
        /// <summary>
        /// Order matters: AllAttach checks and binds the objects that Initialize has just created.
        /// </summary>
        public EZSocketManager()
        {
            Initialize();
            AllAttach();
        }
        #endregion // Constructor

        #region Property

        public static EZSocketManager Instance
        {
            get
            {
                // Created on first access; every later access returns the same object.
                if (instance == null)
                {
                    instance = new EZSocketManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Defaults to false. When true, the read/write and SLMP methods skip EZSocketOpen and use
        /// whatever connection the caller opened earlier.
        /// </summary>
        public bool SocketOpenManual { get; set; } 
      
         public ESWCommunication EswComm
        {
            get { return eswComm; }
        }

        public ESWCommunicationW EswCommW
        {
            get { return eswCommW; }
        }

        public ESWCpuSystem EswCpuSys
        {
            get { return eswCpuSys; }
        }

        public ESWCpuSystemW EswCpuSysW
        {
            get { return eswCpuSysW; }
        }

        public ESWDeviceRandomW EswDevRndW
        {
            get { 
                return eswDevRndW; }
        }

        public ESWDeviceBlock EswDevBlk
        {
            get { return eswDevBlk; }
        }

        public ESWDeviceBlockW EswDevBlkW
        {
            get { return eswDevBlkW; }
        }

        public ESWSpecialUnitW EswSpUnW
        {
            get { return eswSpuW; }
        }

        #endregion // Property

        #region Method
        /// <summary>
        /// Each Create call fills its field through ref. This must run before AllAttach and before
        /// any open, read or search, because those methods dereference these fields.
        /// </summary>
        public void Initialize()
        {
            
            ESWCommunication.CreateCommunication(ref eswComm);
            ESWCommunicationW.CreateCommunicationW(ref eswCommW);

            ESWCpuSystem.CreateCpuSystem(ref eswCpuSys);
            ESWCpuSystemW.CreateCpuSystemW(ref eswCpuSysW);

            ESWSystem.CreateSystem(ref eswSys);
            ESWSystemW.CreateSystemW(ref eswSysW);

            ESWDeviceRandomW.CreateDeviceRandomW(ref eswDevRndW);

            ESWDeviceBlock.CreateDeviceBlock(ref eswDevBlk);
            ESWDeviceBlockW.CreateDeviceBlockW (ref eswDevBlkW);

            ESWSpecialUnitW.CreateSpecialUnitW(ref eswSpuW);
        }

        /// <summary>
        /// Does nothing when no connection is recorded. Otherwise it closes both communication
        /// objects and clears the record.
        /// </summary>
        public void End()
        {
            if (nowOpenCpuInfo == null)
            {
                return;
            } 
            else
            {
                EZSocketClose();
                nowOpenCpuInfo = null;
            } 
        }

        /// <summary>
        /// Binds eswCpuSys and eswDevBlk to eswComm, and the W objects and eswSpuW to eswCommW.
        /// Each binding runs only when eswComm and that worker object are non-null.
        /// </summary>
        public void AllAttach()
        {

            if (eswComm != null && eswCpuSys!=null)
            {
                eswCpuSys.Attach(eswComm);
            }

            if (eswComm!=null && eswCpuSysW!=null )
            {
                eswCpuSysW.Attach(eswCommW);
            }

            if (eswComm!=null && eswDevRndW!=null)
            {              
                eswDevRndW.Attach(eswCommW);
            }

            if (eswComm!=null && eswDevBlk!=null)
            {
                eswDevBlk.Attach(eswComm);
            }

            if (eswComm!=null && eswDevBlkW!=null)
            {
                eswDevBlkW.Attach(eswCommW);
            }

            if (eswComm!=null && eswSpuW!=null)
            {
                eswSpuW.Attach(eswCommW);
            }
            

        }

        /// <summary>
        /// Unbinds all six worker objects without null checks, so every one must have been created
        /// by Initialize.
        /// </summary>
        public void AllDettach()
        {
            eswCpuSys.Detach();
            eswCpuSysW.Detach();
            eswDevRndW.Detach();
            eswDevBlk.Detach();
            eswDevBlkW.Detach();
            eswSpuW.Detach();            
        }


       

        /// <summary>
        /// Returns 0 on success or the open call's code. If the recorded CPU has a non-null
        /// ProductNum equal to cpuinfo's, it returns 0 without touching the link; otherwise it
        /// closes first and then opens. Example: with product "A" open, a call for "A" reuses the
        /// link, and a call for "B" closes and reopens. Two CPUs whose ProductNum is still null
        /// always cause a reopen.
        /// </summary>
        public int EZSocketOpen(CPUINFO cpuinfo)
        {
            int result = 0;

            lock (lockObj)
            {
                if( nowOpenCpuInfo != null)
                {
                    if (nowOpenCpuInfo.ProductNum != null && nowOpenCpuInfo.ProductNum == cpuinfo.ProductNum)
                    {
                        return result;
                    }
                    else
                    {
                        EZSocketClose();
                    }                    
                }

                
                // The connection settings come from the CPUINFO itself. The series then picks
                // which communication object performs the open.
                ECMOPEN ecmopen = new ECMOPEN(cpuinfo);

                if (cpuinfo.SeriesType == SeriesType.Iqr)
                {
                    result = eswCommW.Open(ecmopen);
                }
                else
                {
                    result = eswComm.Open(ecmopen);
                }

                // The record is set only on success, so a failed open leaves nowOpenCpuInfo null,
                // because any earlier link was closed above.
                if (result == 0)
                {
                    nowOpenCpuInfo = cpuinfo;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends close on both communication objects whether or not either is open. The returned
        /// code is that of eswComm.Close, since it overwrites the eswCommW result.
        /// </summary>
        public int EZSocketClose()
        {
            int result = 0;

            lock (lockObj)
            {
                //open flag 에 상관없이 Close전송한다

                result = eswCommW.Close();
                result = eswComm.Close();
                nowOpenCpuInfo = null;
            }

            return result;
        }

        /// <summary>
        /// Returns the current list reference itself. A search started later puts a new list in the
        /// field and leaves the one returned here unchanged.
        /// </summary>
        public List<CPUINFO> GetSearchResult()
        {
            return foundCpuList;
        }

        /// <summary>
        /// Returns immediately. Results reach GetSearchResult only after the background thread has
        /// swapped them in.
        /// </summary>
        public void Search()
        {
            //cpu 검색
            searchThread = new Thread(SearchThread);
            searchThread.SetApartmentState(ApartmentState.STA);
            searchThread.Start();
        }

        /// <summary>
        /// Holds lockObj for the whole search, which opens and closes connections many times, so no
        /// read, write or open can interleave. When the search ends, the last CPU probed may still
        /// be open and recorded in nowOpenCpuInfo.
        /// </summary>
        public void SearchThread()
        {
            lock (lockObj)
            {
                if (eswComm == null)
                {
                    return;
                }

                // Returns early if a thread started by Search is still alive and this call runs on
                // a different thread, for example a direct call made during a background search.
                if (searchThread != null && searchThread.IsAlive && searchThread != Thread.CurrentThread)
                {
                    return;
                }

                //열린 소캣이 있다면 닫아준다
                EZSocketClose();

                // The count reported by the search is then passed to GetCpuListOnEther to fetch
                // that many entries.
                int searchCpuCount = 0;

                eswComm.SearchCpuListOnEther(SearchTimeOutTime, ref searchCpuCount);
                List<CPUINFO> searchCpuList = null;
                eswComm.GetCpuListOnEther(searchCpuCount, ref searchCpuList);

                int searchCpuCount2 = 0;

                eswCommW.SearchCpuListOnEther(SearchTimeOutTime, ref searchCpuCount2);
                List<CPUINFO> searchCpuList2 = null;
                eswCommW.GetCpuListOnEther(searchCpuCount2, ref searchCpuList2);

                List<CPUINFO> searchCpuList3 = null;
                GetCpuListOnUsb(out searchCpuList3);

                // This local list hides the field, so the field stays untouched until the finished
                // list is swapped in. AddRange throws ArgumentNullException if any source list is
                // still null.
                List<CPUINFO> foundCpuList = new List<CPUINFO>();
                foundCpuList.AddRange(searchCpuList);
                foundCpuList.AddRange(searchCpuList2);
                foundCpuList.AddRange(searchCpuList3);


                // Per-CPU order matters. The type lookup needs only the name. GetCpuProductNum
                // opens the CPU and sets ProductNum, so the open inside SearchCCLinkMaster finds
                // the same product number and reuses the link, unless ProductNum stayed null.
                foreach (var cpuInfo in foundCpuList)
                {
                    CpuName2CpuTypeNum(cpuInfo);
                    GetCpuProductNum(cpuInfo);
                    SearchCCLinkMaster(cpuInfo);
                }

                // Atomic swap of the reference, so GetSearchResult on another thread never sees a
                // half-built list.
                Interlocked.Exchange(ref this.foundCpuList, foundCpuList);

                
            }
        }
        #endregion // Method

        #region Device Read/Write

        /// <summary>
        /// Returns 0 without reading when deviceName is null or empty, or when readLength is 0 (as
        /// a uint it cannot be negative). That is the same code as a successful read. On success
        /// the wrapper fills deviceValue.
        /// </summary>
        public int ReadDeviceValue(CPUINFO cpuInfo,string deviceName, uint readLength, ref ulong[] deviceValue, bool bitDevice)
        {
            int result = 0;

            lock (lockObj) //lockObj 커넥션 오픈,클로즈 장치 read/write 가 한번에 호출 되지 않도록
            {
                if(deviceName == null ||deviceName == string.Empty)
                {
                    return result;
                }

                if(readLength <=0)
                {
                    return result;
                }

                // With SocketOpenManual set, result stays 0 and the read goes to whichever
                // connection is already open.
                if(!SocketOpenManual)
                {
                    result = EZSocketOpen(cpuInfo);
                }

                if (result != 0)
                {
                    return result;
                }                    

                // The CPU's series picks the block object; bitDevice reaches only the iQR call.
                result = EZDeviceBlockReadDirect(cpuInfo.SeriesType == SeriesType.Iqr, readLength, deviceName, ref deviceValue, bitDevice);

                if (result != 0)
                {
                    return result;
                }                               
            }

            return result;
           
        }


        /// <summary>
        /// Returns 0 without writing when deviceName is null or empty or deviceValue is null.
        /// Otherwise it opens as needed and writes the array through the block object for the CPU's
        /// series.
        /// </summary>
        public int WriteDeviceValue(CPUINFO cpuInfo,string deviceName, ref ulong[] deviceValue, bool bitDevice)
        {
            int result = 0;

            lock (lockObj) 
            {
                if (deviceName == null || deviceName == string.Empty)
                {
                    return result;
                }

                if ( deviceValue == null)
                {
                    return result;
                }

                if(!SocketOpenManual)
                {
                    result = EZSocketOpen(cpuInfo);
                }              

                if (result != 0)
                {
                    return result;
                }

                result = EZDeviceBlockWriteDirect(cpuInfo.SeriesType == SeriesType.Iqr, deviceName, ref deviceValue, bitDevice);

                if (result != 0)
                {
                    return result;
                }                             
            }

            return result;
           

        }
        #endregion // Device Read/Write

      
        #region DualPortRam_Control
        /// <summary>
        /// Builds a buffer-memory device name from a decimal unit number and offset and reads size
        /// word values. Example: xyTop 3, offset 100 gives "U3\G100". A size of 0 returns 0 without
        /// reading.
        /// </summary>
        public int ReadBufferMemory(CPUINFO cpuInfo,int xyTop, uint offset, uint size, ref ulong[] value)
        {
            int result = 0;

            lock (lockObj) //lockObj 커넥션 오픈,클로즈 장치 read/write 가 한번에 호출 되지 않도록
            {
                //검증
                if (size <= 0)
                {
                    return result;
                }

                if (!SocketOpenManual)
                {
                    result = EZSocketOpen(cpuInfo);
                    
                }

                if (result != 0)
                {
                    return result;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("U");
                sb.Append(xyTop);
                sb.Append("\\G");
                sb.Append(offset);

                result = EZDeviceBlockReadDirect(cpuInfo.SeriesType == SeriesType.Iqr, size, sb.ToString(), ref value, false);

                if (result != 0)
                {
                    return result;
                }
                
            }

            return result;
        }

        #endregion // DualPortRam_Control  

        #region Device Read/Write Direct

        /// <summary>
        /// Takes no lock and opens nothing, so callers must already hold lockObj and have the right
        /// CPU open. bitDevice is ignored for non-iQR.
        /// </summary>
        public int EZDeviceBlockReadDirect(bool isIQR, uint dwLength, string strDevice, ref ulong[] arrayValue, bool bitDevice)
        {
            int result = 0;

                if (!isIQR)
                {
                    result = eswDevBlk.ReadDirect(dwLength, strDevice, ref arrayValue);
                }
                else
                {
                    result = eswDevBlkW.ReadDirect(dwLength, strDevice, ref arrayValue, bitDevice);
                
                }
             
            return result;
        }

        /// <summary>
        /// Same contract as EZDeviceBlockReadDirect: no lock, no open, and bitDevice is used only
        /// on the iQR path.
        /// </summary>
        public int EZDeviceBlockWriteDirect(bool isIQR, string strDevice, ref ulong[] arrayValue, bool bitDevice)
        {
            int result = 0;

                if (!isIQR)
                {
                    result = eswDevBlk.WriteDirect(strDevice, ref arrayValue);
                
                }
                else
                {
                    result = eswDevBlkW.WriteDirect(strDevice, ref arrayValue, bitDevice);
                
                }
       
            return result;
            
        }

        #endregion // Device Read/Write Direct

        #region SLMP Memory Read/Write Direct

        /// <summary>
        /// Runs one SLMP exchange: load the request frame, send it to the network, station and unit
        /// given, spin until IsAccess returns 0, check GetLastError, then fetch and parse the
        /// response. Any failure returns ResParameterValue as the frame object left it, with both
        /// codes at 0. The codes are filled only after GetResponseResult accepts the response.
        /// </summary>
        public byte[] SLMP_ISDURead(CPUINFO cpuinfo, ushort port, ushort index, byte subindex, int networkNum, int stationNum, int unitIoNum, out byte errorCode, out byte additionalCode)
        {
            var frm = new SlmpClient.DeviceParamRead();

            errorCode = 0;
            additionalCode = 0;

            lock (lockObj)
            {
                if (!SocketOpenManual)
                {
                    if (EZSocketOpen(cpuinfo) != 0)// First Open
                    {
                        return frm.ResParameterValue;
                    }
                }

                frm.ReqPortNo = port;
                frm.ReqIndex = index;
                frm.ReqSubindex = subindex;
                // The frame is built only after port, index and subindex are set, because
                // CreateRequestFrame serialises those fields.
                byte[] vbyteData = frm.CreateRequestFrame();

                if (eswSpuW.SetSLMPData(vbyteData) != 0)//AddSLMPData
                {
                    return frm.ResParameterValue;
                }

                // The same command code is passed by all four SLMP methods.
                int cmdCode = 0x04CF;

                if (eswSpuW.SLMPCommandSendRecieve(networkNum, stationNum, unitIoNum, cmdCode) != 0)
                {
                    return frm.ResParameterValue;
                }
                while (eswSpuW.IsAccess() != 0) Thread.Sleep(0);

                if (eswSpuW.GetLastError() != 0)
                {
                    return frm.ResParameterValue;
                }

                int size = 0;
                eswSpuW.GetSLMPSize(ref size);

                // Example: a reported size of 1200 is cut to 975 before GetSLMPData.
                if (size > ReceiveBufferSize) size = ReceiveBufferSize;

                if (size <= 0)
                {
                    return frm.ResParameterValue;
                }

                int recSpot = 0;
                byte[] vData = null;
                eswSpuW.GetSLMPData(ref recSpot, ref size, ref vData);

                if (!frm.GetResponseResult(vData)) return frm.ResParameterValue;

                // The fixed indexes assume the response holds at least 25 bytes.
                errorCode = vData[24]; //有効な終了コード(終了コードとは一部内容が異なります)
                additionalCode = vData[23]; //追加終了コード情報
            }

            return frm.ResParameterValue;
        }

        /// <summary>
        /// Same exchange as SLMP_ISDURead but carries value as the parameter. Failures leave both
        /// codes at 0. A null value throws at the frame setup, and a length above 65535 wraps in
        /// the ushort size field.
        /// </summary>
        public void SLMP_ISDUWrite(CPUINFO cpuInfo, ushort port, ushort index, byte subindex, byte[] value, int networkNum, int stationNum, int unitIoNum, out byte errorCode, out byte additionalCode)
        {
            errorCode = 0;
            additionalCode = 0;

            lock (lockObj)
            {
                if (!SocketOpenManual)
                {
                    if (EZSocketOpen(cpuInfo) != 0)
                    {
                        return;
                    }
                }
                
                var frm = new SlmpClient.DeviceParamWrite { ReqPortNo = port, ReqIndex = index, ReqSubindex = subindex, ReqParameterSize = (ushort)value.Length, ReqParameterValue = value };
                byte[] vByteData = frm.CreateRequestFrame();

                if (eswSpuW.SetSLMPData(vByteData) != 0)
                {
                    return;
                }

                int cmdCode = 0x04CF;

                if (eswSpuW.SLMPCommandSendRecieve(networkNum, stationNum, unitIoNum, cmdCode) != 0)
                {
                    return ;
                }

                while (eswSpuW.IsAccess() != 0) // 処理中断の確認
                    Thread.Sleep(0);

                if (eswSpuW.GetLastError() != 0)
                {
                    return;
                }

                int size = 0;
                eswSpuW.GetSLMPSize(ref size);

                if (size > ReceiveBufferSize) size = ReceiveBufferSize;

                if (size <= 0)
                {
                    return;
                }

                int recSpot = 0;
                byte[] vData = null;
                eswSpuW.GetSLMPData(ref recSpot, ref size, ref vData);

                if (!frm.GetResponseResult(vData)) return;

                errorCode = vData[24]; //有効な終了コード(終了コードとは一部内容が異なります)
                additionalCode = vData[23]; //追加終了コード情報
            }
        }

        /// <summary>
        /// Reads wordLength words from startAddr through the same SLMP exchange. It ignores
        /// GetResponseResult's return value and reports ResPdu.EndCode instead. errorCode is 0 both
        /// on success and on any early return, so 0 alone does not prove that data arrived.
        /// </summary>
        public ushort[] SLMP_DualPortMemoryRead(CPUINFO cpuinfo, uint startAddr, ushort wordLength, int networkNum, int stationNum, int unitIoNum, out ushort errorCode)
        {
            var frm = new SlmpClient.MemoryRead();
            errorCode = 0;

            lock (lockObj) //lockObj 커넥션 오픈,클로즈 장치 read/write 가 한번에 호출 되지 않도록
            {
                if (!SocketOpenManual)
                {
                    if (EZSocketOpen(cpuinfo) != 0)
                    {
                        return frm.WdDataBlock;
                    }
                }

                frm.StartAddr = startAddr;
                frm.Wl = wordLength;
                byte[] vbyteData = frm.CreateRequestFrame();

                if (eswSpuW.SetSLMPData(vbyteData) != 0)//AddSLMPData
                {
                    return frm.WdDataBlock;
                }

                int cmdCode = 0x04CF;

                if (eswSpuW.SLMPCommandSendRecieve(networkNum, stationNum, unitIoNum, cmdCode) != 0)
                {
                    return frm.WdDataBlock;
                }
                while (eswSpuW.IsAccess() != 0) Thread.Sleep(0);

                if (eswSpuW.GetLastError() != 0)
                {
                    return frm.WdDataBlock;
                }

                int size = 0;
                eswSpuW.GetSLMPSize(ref size);

                if (size > ReceiveBufferSize) size = ReceiveBufferSize;

                if (size <= 0)
                {
                    return frm.WdDataBlock;
                }

                int recSpot = 0;
                byte[] vData = null;
                eswSpuW.GetSLMPData(ref recSpot, ref size, ref vData);

                frm.GetResponseResult(vData);

                if (frm.ResPdu.EndCode != 0)
                {
                    errorCode = frm.ResPdu.EndCode; //有効な終了コード(終了コードとは一部内容が異なります)
                }
            }

            return frm.WdDataBlock;
        }

        /// <summary>
        /// Writes value starting at startAddr; the frame carries only the start address and the
        /// data block. errorCode is set only from a non-zero EndCode in a response that was
        /// received.
        /// </summary>
        public void SLMP_DualPortMemoryWrite(CPUINFO cpuInfo, uint startAddr, ushort wordLength, ushort[] value, int networkNum, int stationNum, int unitIoNum, out ushort errorCode)
        {
            errorCode = 0;

            lock (lockObj) //lockObj 커넥션 오픈,클로즈 장치 read/write 가 한번에 호출 되지 않도록
            {
                if (!SocketOpenManual)
                {
                    if (EZSocketOpen(cpuInfo) != 0) // First Open
                    {
                        return;
                    }
                }

                var frm = new SlmpClient.MemoryWrite { StartAddr = startAddr, WdDataBlock = value };
                byte[] vByteData = frm.CreateRequestFrame();

                if (eswSpuW.SetSLMPData(vByteData) != 0) // DataAdd
                {
                    return;
                }

                int cmdCode = 0x04CF;

                if (eswSpuW.SLMPCommandSendRecieve(networkNum, stationNum, unitIoNum, cmdCode) != 0)
                {
                    return;
                }

                while (eswSpuW.IsAccess() != 0) // 処理中断の確認
                    Thread.Sleep(0);

                if (eswSpuW.GetLastError() != 0)
                {
                    return;
                }

                int size = 0;
                eswSpuW.GetSLMPSize(ref size);

                if (size > ReceiveBufferSize) size = ReceiveBufferSize;

                if (size <= 0)
                {
                    return;
                }

                int recSpot = 0;
                byte[] vData = null;
                eswSpuW.GetSLMPData(ref recSpot, ref size, ref vData);

                frm.GetResponseResult(vData);

                if (frm.ResPdu.EndCode != 0)
                {
                    errorCode = frm.ResPdu.EndCode; //有効な終了コード(終了コードとは一部内容が異なります)
                }
            }
        }
        #endregion // SLMP Memory Read/Write Direct

        #region Private
        /// <summary>
        /// Runs during the search under the lock SearchThread holds. If the open fails, ProductNum
        /// keeps its earlier value. On success the connection stays open for SearchCCLinkMaster.
        /// </summary>
        private void GetCpuProductNum(CPUINFO cpuInfo)
        {
            //open
            if (EZSocketOpen(cpuInfo) != 0)
            {
                return;
            }

            //select object
            if (cpuInfo.SeriesType != SeriesType.Iqr)
            {
                string productNum = null;
                eswCpuSys.GetCpuProductNumberInformation(ref productNum);
                cpuInfo.ProductNum = productNum;
            }
            else if (cpuInfo.SeriesType == SeriesType.Iqr)
            {
                string productNum = null;
                eswCpuSysW.GetCpuProductNumberInformation(ref productNum);
                cpuInfo.ProductNum = productNum;
            }
        }

        /// <summary>
        /// Probes three fixed USB targets in turn: names "Q" and "L" through eswComm and "R"
        /// through eswCommW. Each target that opens is added to the list, with its name replaced by
        /// the reported CPU type when CheckCPUType succeeds. Each probe is followed by a close.
        /// These opens bypass EZSocketOpen, so nowOpenCpuInfo is never set here.
        /// </summary>
        private void GetCpuListOnUsb(out List<CPUINFO> cpuList_USB)
        {
            cpuList_USB = new List<CPUINFO>();
            string cpuName = string.Empty;


            // Q시리즈
            CPUINFO searchedCpu = new CPUINFO() { ConnectType = ConnectType.Usb, CpuName = "Q" };

            ECMOPEN ecmopen = new ECMOPEN(searchedCpu);

            if (eswComm.Open(ecmopen) == 0)
            {

                // cpuName is shared across probes, but it is copied into the entry only when
                // CheckCPUType returns 0. A failing check leaves the probe's own letter as the
                // name.
                if (eswCpuSys.CheckCPUType(ref cpuName) == 0)  //CpuName  update
                {
                    searchedCpu.CpuName = cpuName;
                }

                //found
                cpuList_USB.Add(searchedCpu);
            }
            EZSocketClose();

            //L시리즈 
            searchedCpu = new CPUINFO() { ConnectType = ConnectType.Usb, CpuName = "L" };
            ecmopen = new ECMOPEN(searchedCpu);

            if (eswComm.Open(ecmopen) == 0)
            {

                if (eswCpuSys.CheckCPUType(ref cpuName) == 0)  //CpuName  update
                {
                    searchedCpu.CpuName = cpuName;
                }

                //found
                cpuList_USB.Add(searchedCpu);

            }

            EZSocketClose();

            //iQR
            searchedCpu = new CPUINFO() { ConnectType = ConnectType.Usb, CpuName = "R" };
            ecmopen = new ECMOPEN(searchedCpu);

            if (eswCommW.Open(ecmopen) == 0)
            {

                if (eswCpuSysW.CheckCPUType(ref cpuName) == 0)  //CpuName  update
                {
                    searchedCpu.CpuName = cpuName;
                }

                //found
                cpuList_USB.Add(searchedCpu);
            }

            EZSocketClose();
        }

        
        /// <summary>
        /// These delegates let one lookup loop call either eswSys's EX methods or eswSysW's
        /// methods, whose signatures match.
        /// </summary>
        private delegate int GetSupportCpuType(int index, ref int cpuTypeNum, ref string cpuTypeStr);
        private delegate int GetSupportCpuTypeSize(ref int typeSize);

        /// <summary>
        /// Walks the supported type table and sets CpuType to the number whose string equals
        /// CpuName exactly (ordinal, case-sensitive). Example: with typeSize 3 and a match at index
        /// 1, CpuType takes that entry's number and the loop stops. No match, a failing call or a
        /// failing size query leaves CpuType unchanged. A null CpuName throws.
        /// </summary>
        private void CpuName2CpuTypeNum(CPUINFO cpuInfo)
        {
            int typeSize = 0;
            GetSupportCpuType CallFunc;
            GetSupportCpuTypeSize CallFuncSize;

            if (cpuInfo.SeriesType == SeriesType.Iqr)
            {
                CallFuncSize = eswSysW.GetSupportCpuTypeSize;
                CallFunc = eswSysW.GetSupportCpuType;
            }
            else
            {
                CallFuncSize = eswSys.GetSupportCpuTypeSizeEX;
                CallFunc = eswSys.GetSupportCpuTypeEX;
            }

            //GetSupportCpuTypeSizeEX
            if (CallFuncSize(ref typeSize) != 0 || typeSize < 0)
            {
                return;
            }

            //GetSupportCpuTypeEX
            for (int i = 0; i < typeSize; i++)
            {
                int retCpuTypeNum = 0;
                string retCpuTypeStr = string.Empty;
                if (CallFunc(i, ref retCpuTypeNum, ref retCpuTypeStr) != 0)
                {
                    return;
                }

                //Compare
                if (cpuInfo.CpuName.Equals(retCpuTypeStr))
                {
                    cpuInfo.CpuType = retCpuTypeNum;
                    break;
                }

            }
        }


        /// <summary>
        /// The wrapper fills UnitList with the CPU's link units over the connection reused from
        /// GetCpuProductNum. Each unit is then scanned as an IE-field master or a CC-Link master
        /// according to UnitType; other types are skipped.
        /// </summary>
        private void SearchCCLinkMaster(CPUINFO cpuInfo)
        {
            //open
            if (EZSocketOpen(cpuInfo) != 0)
            {
                return;
            }

            if (cpuInfo.SeriesType == SeriesType.Iqr)
            {
                eswCpuSysW.SearchCCLinkMaster(cpuInfo.UnitList);
            }
            else
            {
                eswCpuSys.SearchCCLinkMaster(cpuInfo.UnitList);
            }

            //SearchSolnotroCcLinkSlave && SearchSolnotroIEFieldSlave
            foreach (var unitInfo in cpuInfo.UnitList)
            {
                if (unitInfo.UnitType == PlcUnitType.CC_IEF || unitInfo.UnitType == PlcUnitType.CC_IE_TSN || unitInfo.UnitType == PlcUnitType.ENHANCED_SERIAL)
                {
                    SearchSolnotroIEFieldSlave(unitInfo);
                }
                else if (unitInfo.UnitType == PlcUnitType.CC_LINK || unitInfo.UnitType == PlcUnitType.CC_IE_FIELD_MASTER_PCU || unitInfo.UnitType == PlcUnitType.LINK_IQ_R || unitInfo.UnitType == PlcUnitType.CCLINK_IQR_OR_HIDEN_ETH)
                {
                    SearchSolnotroCcLinkSlave(unitInfo);
                }
            }
        }

        /// <summary>
        /// Reads the connected-device count word, then a 32-word block for each station from 1 to
        /// CcStationMax. It keeps stations whose word 0 has bit 0 set and whose maker code equals
        /// MakerCodeSolnotro or whose bit 2 is set. Any failed read returns at once, keeping the
        /// slaves already added.
        /// </summary>
        private void SearchSolnotroCcLinkSlave(PlcUnitInfo ccMaster)
        {
            int regTotalNumbOfConnectedDevices = 1;

            StringBuilder sb= new StringBuilder();
            const int iDeviceNumTotalSlaveStations = 21600;

            const int size = 1;

			sb.Append("U");
			sb.Append(ccMaster.XyTop);
			sb.Append("\\G");
			sb.Append(regTotalNumbOfConnectedDevices); 
            ulong[] retLinkScandata = null;
            if (EZDeviceBlockReadDirect(ccMaster.IsIQR, size, sb.ToString(), ref retLinkScandata, false) != 0) return;

            // Only the first word of the one-word read is used as the expected slave count.
            ccMaster.TotalNumbOfConnectedDevices = (int)retLinkScandata[0];



            const int ccSigInfoSize = 32;
			for (int cnt = 1; cnt <= EZSocketWrapper.Const.CcStationMax; cnt++)
            {
                int ccSigInfoNum = cnt - 1;

                //LinkScan
                int sbNumber = iDeviceNumTotalSlaveStations + (ccSigInfoNum * ccSigInfoSize);
                sb = new StringBuilder();
				sb.Append("U");
				sb.Append(ccMaster.XyTop);
				sb.Append("\\G");
				sb.Append(sbNumber);
                ulong[] retValue = null;
                if (EZDeviceBlockReadDirect(ccMaster.IsIQR, ccSigInfoSize, sb.ToString(), ref retValue, false) != 0) return;


				ushort lSigInfo = 0;
				ushort lManufacturerCode = 0;
				uint lStationType = 0;
				bool lRegFlg = false;
				bool lEFFlg = false;

				lSigInfo = (ushort)retValue[0];
                lRegFlg = (lSigInfo & 0x0001) != 0;
                lEFFlg = (lSigInfo & 0x0004) != 0;


				if (lRegFlg)
                {
					lManufacturerCode = (ushort)retValue[2];
					// Words 6 and 7 form the low and high halves of the station type. Example:
					// word 6 = 0x0002 and word 7 = 0x0100 give 0x01000002, which matches the
					// second case.
					lStationType = (uint)(retValue[6] | retValue[7] << 16);

					if (lManufacturerCode == EZSocketWrapper.Const.MakerCodeSolnotro || lEFFlg)
                    {
						CcSlaveInfo ccSlaveInfo = new CcSlaveInfo() { StationNum = cnt, MakerCode = lManufacturerCode };

                        switch (lStationType)
                        {
                            case 0x0000001:
                                ccSlaveInfo.ccSlave = CcSlave.RemoteIoStation;
                                break;
                            case 0x1000002:
                                ccSlaveInfo.ccSlave = CcSlave.RemoteDeviceStation;
                                break;
                            default:
                                ccSlaveInfo.ccSlave = CcSlave.Undefined;
                                break;
                        }

                        // Each per-station table is indexed by cnt - 1. For station 3: info at 34,
                        // then two-word reads at 996, 1124, 1380 and 1252. Each two-word read
                        // gives an offset followed by a size.
                        int rInfoNum = 32 + ccSigInfoNum;


                        //station info
						sb = new StringBuilder();
						sb.Append("U");
						sb.Append(ccMaster.XyTop);
						sb.Append("\\G");
						sb.Append(rInfoNum);
                        ulong[] retrInfo = null;
                        if (EZDeviceBlockReadDirect(ccMaster.IsIQR, 1, sb.ToString(), ref retrInfo, false) != 0) return;

                        ccSlaveInfo.StationInfo = (int)retrInfo[0];

                        int rxI = 992 + ccSigInfoNum * 2;

						sb = new StringBuilder();
						sb.Append("U");
						sb.Append(ccMaster.XyTop);
						sb.Append("\\G");
                        sb.Append(rxI);
                        ulong[] retRxI = null;

                        if (EZDeviceBlockReadDirect(ccMaster.IsIQR, 2, sb.ToString(), ref retRxI, false) != 0) return;

                        ccSlaveInfo.rxOffset = (uint)retRxI[0];
                        ccSlaveInfo.rxSize = (uint)retRxI[1];

                        int ryI = 1120 + ccSigInfoNum * 2;
						sb = new StringBuilder();
						sb.Append("U");
						sb.Append(ccMaster.XyTop);
						sb.Append("\\G");
                        sb.Append(ryI);
                        ulong[] retRyI = null;

                        if (EZDeviceBlockReadDirect(ccMaster.IsIQR, 2, sb.ToString(), ref retRyI, false) != 0) return;

                        ccSlaveInfo.ryOffset = (uint)retRyI[0];
                        ccSlaveInfo.rySize = (uint)retRyI[1];

                        int rwrI = 1376 + ccSigInfoNum * 2;
                        sb = new StringBuilder();
						sb.Append("U");
						sb.Append(ccMaster.XyTop);
						sb.Append("\\G");
                        sb.Append(rwrI);
						ulong[] retRwrI = null;

                        if (EZDeviceBlockReadDirect(ccMaster.IsIQR, 2, sb.ToString(), ref retRwrI, false) != 0) return;

                        ccSlaveInfo.rwrOffset = (uint)retRwrI[0];
                        ccSlaveInfo.rwrSize = (uint)retRwrI[1];

                        int rwwI = 1248 + ccSigInfoNum * 2;
						sb = new StringBuilder();
						sb.Append("U");
						sb.Append(ccMaster.XyTop);
						sb.Append("\\G");
                        sb.Append(rwwI);
                        ulong[] retRwwI = null;
                        if (EZDeviceBlockReadDirect(ccMaster.IsIQR, 2, sb.ToString(), ref retRwwI, false) != 0) return;

                        ccSlaveInfo.rwwOffset = (uint)retRwwI[0];
                        ccSlaveInfo.rwwSize = (uint)retRwwI[1];

                        ccMaster.SlaveInfos.Add(ccSlaveInfo);

                        //slave
                        if (ccMaster.SlaveInfos.Count() == ccMaster.TotalNumbOfConnectedDevices)
                        {
                            break;
                        }

					}
				}
			}
		}

        /// <summary>
        /// Takes the network number from SW0040 and then scans stations 1 to IefStationMax. When
        /// IsEtherAndIEField is set, the station blocks shift by 2000000. A failed read ends the
        /// loop but still updates the total, so the count reflects the slaves found so far.
        /// </summary>
        private void SearchSolnotroIEFieldSlave(PlcUnitInfo iefMaster)
        {
            int networkNum = 0;

            //network number
            StringBuilder sb = new StringBuilder();
            sb.Append("SW0040");
            int blockOffset;
            ulong[] retNetworkNum = null;
            if (EZDeviceBlockReadDirect(iefMaster.IsIQR, 1, sb.ToString(), ref retNetworkNum, false) != 0) return;
            networkNum = (int)retNetworkNum[0];

            blockOffset = 0;
            if (iefMaster.IsEtherAndIEField)
            {
                blockOffset = 2000000;
            }

            const int iefSigInfoSize = 32;
            for (int cnt = 1; cnt <= EZSocketWrapper.Const.IefStationMax; cnt++)
            {
                //station info
                int sbNumber = blockOffset + 20512 + cnt * iefSigInfoSize;
                sb = new StringBuilder();
                sb.Append("U");
                sb.Append(iefMaster.XyTop);
                sb.Append("\\G");
                sb.Append(sbNumber);
                ulong[] retValue = null;
                if (EZDeviceBlockReadDirect(iefMaster.IsIQR, iefSigInfoSize, sb.ToString(), ref retValue, false) != 0) break;

                // The maker code is stored on the slave but, unlike in the CC-Link scan, does not
                // decide whether the station is kept.
                ushort lManufacturerCode = (ushort)retValue[9];

                //model name
                byte[] modelNameBytes = new byte[20];
                int modelNameLength = 0;
                // Words 13 to 22 hold up to 20 ASCII characters, low byte first, ending at the
                // first zero byte. Example: word 0x4241 followed by a zero word gives "AB".
                for (int i = 0; i < 10; i++)
                {
                    modelNameBytes[i * 2] = (byte)retValue[13 + i];
                    if (modelNameBytes[i * 2] == 0)
                    {
                        break;
                    }
                    modelNameLength++;

                    modelNameBytes[i * 2 + 1] = (byte)(retValue[13 + i] >> 8);
                    if (modelNameBytes[i * 2 + 1] == 0)
                    {
                        break;
                    }
                    modelNameLength++;
                }
                string modelName = Encoding.ASCII.GetString(modelNameBytes, 0, modelNameLength);

                CcSlaveInfo ccSlaveInfo = new CcSlaveInfo() { StationNum = cnt, MakerCode = lManufacturerCode };

                switch (modelName)
                {
                    // An empty name skips the station entirely, so its offset tables are never
                    // read.
                    case "":
                        continue;
                    case "SC-GU3-04":
                        ccSlaveInfo.ccSlave = CcSlave.ScGu3_04;
                        break;
                    case "SC-HG1-CEF":
                        ccSlaveInfo.ccSlave = CcSlave.ScHg1Cef;
                        break;
                    case "SC-LG1-CEF":
                        ccSlaveInfo.ccSlave = CcSlave.ScLg1Cef;
                        break;
                    case "SC-LG2-CEF":
                    // Both strings in this pair map to the same slave kind. Any unlisted non-empty
                    // name is still kept, marked Undefined.
                    case "SC-LG2-CEF-P":
                        ccSlaveInfo.ccSlave = CcSlave.ScLg2Cef;
                        break;
                    default:
                        ccSlaveInfo.ccSlave = CcSlave.Undefined;
                        break;
                }

                ccSlaveInfo.networkNo = networkNum;

                int iefSigInfoNum = cnt - 1;

                // The offset tables use cnt - 1. For station 1 they are read at 19456, 19712,
                // 20224 and 19968, each giving an offset followed by a size.
                int rxI = 19456 + iefSigInfoNum * 2;
                sb = new StringBuilder();
                sb.Append("U");
                sb.Append(iefMaster.XyTop);
                sb.Append("\\G");
                sb.Append(rxI);
                ulong[] retRxI = null;
                if (EZDeviceBlockReadDirect(iefMaster.IsIQR, 2, sb.ToString(), ref retRxI, false) != 0) break;

                ccSlaveInfo.rxOffset = (uint)retRxI[0];
                ccSlaveInfo.rxSize = (uint)retRxI[1];

                int ryI = 19712 + iefSigInfoNum * 2;
                sb = new StringBuilder();
                sb.Append("U");
                sb.Append(iefMaster.XyTop);
                sb.Append("\\G");
                sb.Append(ryI);
                ulong[] retRyI = null;
                if (EZDeviceBlockReadDirect(iefMaster.IsIQR, 2, sb.ToString(), ref retRyI, false) != 0) break;

                ccSlaveInfo.ryOffset = (uint)retRyI[0];
                ccSlaveInfo.rySize = (uint)retRyI[1];

                int rwrI = 20224 + iefSigInfoNum * 2;
                sb = new StringBuilder();
                sb.Append("U");
                sb.Append(iefMaster.XyTop);
                sb.Append("\\G");
                sb.Append(rwrI);
                ulong[] retRwrI = null;
                if (EZDeviceBlockReadDirect(iefMaster.IsIQR, 2, sb.ToString(), ref retRwrI, false) != 0) break;

                ccSlaveInfo.rwrOffset = (uint)retRwrI[0];
                ccSlaveInfo.rwrSize = (uint)retRwrI[1];

                int rwwI = 19968 + iefSigInfoNum * 2;
                sb = new StringBuilder();
                sb.Append("U");
                sb.Append(iefMaster.XyTop);
                sb.Append("\\G");
                sb.Append(rwwI);
                ulong[] retRwwI = null;
                if (EZDeviceBlockReadDirect(iefMaster.IsIQR, 2, sb.ToString(), ref retRwwI, false) != 0) break;

                ccSlaveInfo.rwwOffset = (uint)retRwwI[0];
                ccSlaveInfo.rwwSize = (uint)retRwwI[1];

                iefMaster.SlaveInfos.Add(ccSlaveInfo);
            }

            // The total is the number of entries in SlaveInfos, not a value read from the device.
            iefMaster.TotalNumbOfConnectedDevices = iefMaster.SlaveInfos.Count();
        }

        #endregion // Private

    }
}

/*
 * Opens a drive as a raw device, sends it SCSI pass-through requests and closes it again, keeping
 * all connection state in the static UpdateState. Connect builds a device path from a slice of
 * UpdateState.DriveNames and checks the machine's drive list before opening. After opening, it
 * issues two DeviceIoControl requests and leaves the handle in UpdateState.BufferPointer, which
 * every later read, write and Disconnect uses. Each transfer must call SetBufferData, which pins
 * the caller's array and clears the header, before SetBufferCDB writes the command block. Only
 * after that is the shared passThroughBuffer marshalled to unmanaged memory and sent.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using App;

namespace UMSPTUpdater_Only_Web
{
    public class _scsi_io_
	{
        private static uint controlCode0;
        private static uint controlCode1;
        private static uint controlCode2;
        private static uint controlCode3;
        private static uint controlCode4;
        private static uint controlCode5;
        public static int INVALID_HANDLE_VALUE;

        /// <summary>
        /// Snapshot of the machine's drives, refreshed on every Connect call and indexed by the
        /// scan loop there.
        /// </summary>
        private System.IO.DriveInfo[] drives;

        /// <summary>
        /// Declared with SetLastError, so Marshal.GetLastWin32Error reports the failure code after
        /// a false return; the dismount branch of Connect relies on this.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, UIntPtr lpByStatus, IntPtr lpOverlapped);

        /// <summary>
        /// The seven arguments are passed in CreateFile's order: path, access, share mode, security
        /// attributes, creation disposition, flags and template handle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(string p, uint p1, uint p2, uint p3, uint p4, uint p5, int p6);

        [DllImport("kernel32", EntryPoint = "CloseHandle", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// One request header reused by every read and write on this instance. SetBufferData resets
        /// it, SetBufferCDB fills its command block, and a successful request copies the device's
        /// reply back into it.
        /// </summary>
        private _scsi_io_._SCSI_PASS_THROUGH_DIRECT_MODIFIED_ passThroughBuffer = new _scsi_io_._SCSI_PASS_THROUGH_DIRECT_MODIFIED_();

		/// <summary>
		/// Seeds four ErrorTable entries, RetryCount and Status with pool values. These are static,
		/// so each new instance overwrites what earlier instances or ConnectionCheck stored there.
		/// </summary>
		public _scsi_io_()
		{
            UpdateState.ErrorTable[ConstantPool.GetInt(1008)] = (uint)ConstantPool.GetInt(1012);
            UpdateState.ErrorTable[ConstantPool.GetInt(1016)] = (uint)ConstantPool.GetInt(1020);
            UpdateState.ErrorTable[ConstantPool.GetInt(1024)] = (uint)ConstantPool.GetInt(1028);
            UpdateState.ErrorTable[ConstantPool.GetInt(1032)] = (uint)ConstantPool.GetInt(1036);
            UpdateState.RetryCount = (uint)ConstantPool.GetInt(1040);
            UpdateState.Status = (uint)ConstantPool.GetInt(1044);
		}

        /// <summary>
        /// Stores the device number in UpdateState.Flags, which the parameterless Connect reads
        /// later. The number is written into CrcTable only when PreConnectionCheck's result is
        /// below a pool threshold, and then only into the first slot holding a pool marker value.
        /// If no slot holds the marker, nothing is written.
        /// </summary>
        public void SetConnectionDevice(uint deviceNumber)
        {
            UpdateState.Flags = deviceNumber;
            if (PreConnectionCheck(UpdateState.Flags) < ConstantPool.GetInt(372))
            {
                // Start, step and bound all come from the pool; the early return ensures at most
                // one slot is filled per call.
                for (int i = ConstantPool.GetInt(376); (long)i < (long)ConstantPool.GetInt(388); i += ConstantPool.GetInt(384))
                {
                    if ((int)UpdateState.CrcTable[i] == ConstantPool.GetInt(380))
                    {
                        UpdateState.CrcTable[i] = UpdateState.Flags;
                        return;
                    }
                }
            }
        }

		/// <summary>
		/// Opens the device last chosen through SetConnectionDevice. The handle from the overload
		/// is dropped here and stays reachable only through UpdateState.BufferPointer; the return
		/// value is a fixed pool value, not a success flag.
		/// </summary>
		public int Connect()
		{
            Connect(UpdateState.Flags);
            return ConstantPool.GetInt(392);
		}

        /// <summary>
        /// Returns a pool value wrapped as IntPtr when the drive scan rejects the device, another
        /// pool value when the lock request fails, or else the handle from CreateFile. An exception
        /// escapes when the dismount request fails. Substring throws if the stored drive name is
        /// shorter than the pool bounds.
        /// </summary>
        public unsafe IntPtr Connect(uint device_number)
		{
            string devicePath;
            uint bytesReturnedValue;
            UIntPtr bytesReturned = default(UIntPtr);
            // bytesReturned points at a stack local, so it is valid only while this method runs;
            // each DeviceIoControl call here writes its byte count into it.
            bytesReturned = new UIntPtr(&bytesReturnedValue);
            devicePath = StringPool.GetString(6) + UpdateState.DriveNames[device_number].Substring(ConstantPool.GetInt(396), ConstantPool.GetInt(400));

            drives = DriveInfo.GetDrives();

            bool canOpen = (byte)ConstantPool.GetInt(404) != 0;
            int index;
            // The bound is UpdateState.ResultLength, not drives.Length. The loop stops at the
            // first name match; without a match, canOpen keeps the value set for the last drive
            // examined.
            for (index = ConstantPool.GetInt(408); index < (long)(ulong)UpdateState.ResultLength; index += ConstantPool.GetInt(456))
            {
                try
                {
                    // DriveFormat throws IOException for a drive that is not ready. The catch then
                    // decides by DriveType instead, using the same prefix test.
                    if (drives[index].DriveFormat == StringPool.GetString(15))
					{
                        // Prefix match: the drive's root name must start with a slice of the
                        // stored drive name.
                        if (drives[index].Name.StartsWith(UpdateState.DriveNames[device_number].Substring(ConstantPool.GetInt(412), ConstantPool.GetInt(416))))
                        {
                            canOpen = (byte)ConstantPool.GetInt(420) != 0;
							break;
						}
						canOpen = (byte)ConstantPool.GetInt(424) != 0;
					}
					else
					{
						canOpen = (byte)ConstantPool.GetInt(428) != 0;
					}
				}
				catch
				{
					if ((int)drives[index].DriveType == ConstantPool.GetInt(432))
					{
						if (drives[index].Name.StartsWith(UpdateState.DriveNames[device_number].Substring(ConstantPool.GetInt(436), ConstantPool.GetInt(440))))
						{
                            canOpen = (byte)ConstantPool.GetInt(444) != 0;
							break;
						}
                        canOpen = (byte)ConstantPool.GetInt(448) != 0;
					}
					else
					{
                        canOpen = (byte)ConstantPool.GetInt(452) != 0;
					}
				}
			}
			// When the scan rejects the device, no handle is opened and UpdateState.BufferPointer
			// keeps its earlier value.
			if (!canOpen)
			{
                return new IntPtr(ConstantPool.GetInt(460));
			}
			IntPtr handle = CreateFile(
                devicePath,
                (uint)ConstantPool.GetInt(464),
                (uint)ConstantPool.GetInt(468),
                (uint)ConstantPool.GetInt(472),
                (uint)ConstantPool.GetInt(476),
                (uint)ConstantPool.GetInt(480),
                ConstantPool.GetInt(484));

            // Only a handle unequal to this pool value goes on to the two control requests;
            // otherwise the else branch records a status and calls Disconnect.
            if (handle != new IntPtr(ConstantPool.GetInt(488)))
			{
                // Lock step. StatusFlag is given its next value only after this request succeeds,
                // so Disconnect can tell whether there is anything to release. On failure the
                // handle is stored before Disconnect runs, and the later assignment at the
                // end of the method is skipped.
                if (!DeviceIoControl(handle, (uint)ConstantPool.GetInt(496), IntPtr.Zero, (uint)ConstantPool.GetInt(500), IntPtr.Zero, (uint)ConstantPool.GetInt(504), bytesReturned, IntPtr.Zero))
                {
                    UpdateState.BufferPointer = handle;
                    UpdateState.StatusFlag = ConstantPool.GetInt(512);
                    Disconnect();
                    return new IntPtr(ConstantPool.GetInt(516));
                }
                UpdateState.StatusFlag = ConstantPool.GetInt(520);
                // Dismount step. It runs only once the lock request has succeeded. A failure here
                // throws instead of returning a value, so callers of Connect must handle
                // exceptions as well as the returned handle. As on a lock failure, the handle is
                // stored and released first; the error code is read before that.
                if (!DeviceIoControl(handle, (uint)ConstantPool.GetInt(528), IntPtr.Zero, (uint)ConstantPool.GetInt(532), IntPtr.Zero, (uint)ConstantPool.GetInt(536), bytesReturned, IntPtr.Zero))
                {
                    // The code is captured first because the control requests and CloseHandle
                    // inside Disconnect can replace the thread's last Win32 error.
                    int dismountError = Marshal.GetLastWin32Error();
                    UpdateState.BufferPointer = handle;
                    Disconnect();
                    throw new Win32Exception(dismountError);
                }
            }
			else
			{
                // The handle is still stored in BufferPointer and returned by the lines after this
                // branch, so callers compare it against the pool value themselves.
                UpdateState.StatusFlag = ConstantPool.GetInt(540);
                Disconnect();
            }
            UpdateState.BufferPointer = handle;
            return handle;
		}

		/// <summary>
		/// Sends two control requests on BufferPointer only when StatusFlag equals a pool value,
		/// then moves StatusFlag away from it so a repeated Disconnect does not send them again.
		/// The results of the requests and of CloseHandle are ignored. BufferPointer is always
		/// reset afterwards, ready for the next Connect.
		/// </summary>
		public unsafe void Disconnect()
		{
			uint bytesReturnedValue;
			UIntPtr bytesReturned = default(UIntPtr);
			bytesReturned = new UIntPtr(&bytesReturnedValue);
            if (UpdateState.StatusFlag == ConstantPool.GetInt(544))
			{
                DeviceIoControl(
                    UpdateState.BufferPointer,
                    (uint)ConstantPool.GetInt(548),
                    IntPtr.Zero,
                    (uint)ConstantPool.GetInt(552),
                    IntPtr.Zero,
                    (uint)ConstantPool.GetInt(556),
                    bytesReturned,
                    IntPtr.Zero);

				DeviceIoControl(
                    UpdateState.BufferPointer,
                    (uint)ConstantPool.GetInt(560),
                    IntPtr.Zero,
                    (uint)ConstantPool.GetInt(564),
                    IntPtr.Zero,
                    (uint)ConstantPool.GetInt(568),
                    bytesReturned,
                    IntPtr.Zero);
                UpdateState.StatusFlag = ConstantPool.GetInt(572);
            }

			// The handle is closed only when it differs from this pool marker.
			if (UpdateState.BufferPointer != new IntPtr(ConstantPool.GetInt(576)))
            {
                CloseHandle(UpdateState.BufferPointer);
			}
			UpdateState.BufferPointer = new IntPtr(ConstantPool.GetInt(580));
		}

		/// <summary>
		/// Linear search of CrcTable for deviceNumber that returns the first matching index, or a
		/// pool fallback if there is no match. Example: with a start of 0 and a step of 1, a number
		/// found only in slot 2 returns 2.
		/// </summary>
		public int PreConnectionCheck(uint deviceNumber)
		{
			for (int i = ConstantPool.GetInt(584); (long)i < (long)ConstantPool.GetInt(592); i += ConstantPool.GetInt(588))
			{
				if (UpdateState.CrcTable[i] == deviceNumber)
				{
					return i;
				}
			}
			return ConstantPool.GetInt(596);
		}

		/// <summary>
		/// Writes a pool value into a single CrcTable slot and leaves the other slots untouched.
		/// </summary>
		public int ConnectionListInit()
		{
            UpdateState.CrcTable[ConstantPool.GetInt(600)] = (uint)ConstantPool.GetInt(604);
            return ConstantPool.GetInt(608);
		}

		/// <summary>
		/// Opens the device, reads its identity block, compares two ASCII signatures at pool
		/// offsets and disconnects. When a signature matches, result, LastError and two ErrorTable
		/// entries take that signature's values; if both match, the second overwrites the first. If
		/// the open fails, the read fails or neither signature matches, result keeps its initial
		/// pool value.
		/// </summary>
		public int ConnectionCheck(uint deviceNumber)
		{
			// The array's length becomes the transfer length through ReadDeviceInfo and
			// SetBufferData, and it must cover each signature offset plus its byte count.
			byte[] deviceInfo = new byte[ConstantPool.GetInt(612)];
			int result = ConstantPool.GetInt(616);
			UpdateState.Status = (uint)ConstantPool.GetInt(620);
			// The returned handle is not used; the check below reads UpdateState.BufferPointer,
			// where Connect stores what it opened.
			Connect(deviceNumber);
			// Disconnect runs whenever the handle check passes, even if the earlier call
			// fails, so each check ends the same way.
			if (UpdateState.BufferPointer != new IntPtr(ConstantPool.GetInt(632)))
			{
				if (ReadDeviceInfo(deviceInfo) == ConstantPool.GetInt(636))
				{
					// The signature's ASCII byte count bounds the comparison, and a result of 0
					// counts as a match here.
					if (memcmp(deviceInfo, ConstantPool.GetInt(640),
                        Encoding.ASCII.GetBytes(StringPool.GetString(22)),
                        ConstantPool.GetInt(644),
                        Encoding.ASCII.GetByteCount(StringPool.GetString(22))) == 0)
                    {
                        result = ConstantPool.GetInt(648);
                        UpdateState.LastError = (uint)ConstantPool.GetInt(652);
                        UpdateState.ErrorTable[ConstantPool.GetInt(656)] = (uint)ConstantPool.GetInt(660);
                        UpdateState.ErrorTable[ConstantPool.GetInt(664)] = (uint)ConstantPool.GetInt(668);
                    }
					if (memcmp(deviceInfo, ConstantPool.GetInt(672),
                        Encoding.ASCII.GetBytes(StringPool.GetString(71)),
                        ConstantPool.GetInt(676),
                        Encoding.ASCII.GetByteCount(StringPool.GetString(71))) == 0)
					{
						result = ConstantPool.GetInt(680);
						UpdateState.LastError = (uint)ConstantPool.GetInt(684);
						UpdateState.ErrorTable[ConstantPool.GetInt(688)] = (uint)ConstantPool.GetInt(692);
						UpdateState.ErrorTable[ConstantPool.GetInt(696)] = (uint)ConstantPool.GetInt(700);
					}
				}
				Disconnect();
			}
			UpdateState.Status = (uint)ConstantPool.GetInt(704);
			return result;
		}

		/// <summary>
		/// Reports only equal or different, through two pool values, and stops at the first
		/// differing byte. Offsets and n are not checked against the arrays, so reaching past
		/// either end throws IndexOutOfRangeException. When n is not above the start index, no
		/// bytes are compared and the no-mismatch value is returned.
		/// </summary>
		public int memcmp(byte[] pa, int pa_offset, byte[] pb, int pb_offset, int n)
		{
            for (int i = ConstantPool.GetInt(708); i < n; i += ConstantPool.GetInt(716))
			{
				if (pa[i + pa_offset] != pb[i + pb_offset])
				{
					return ConstantPool.GetInt(712);
				}
			}
			return ConstantPool.GetInt(720);
		}

		/// <summary>
		/// Replaces the Lun set by SetBufferData with a byte of the command block taken at a pool
		/// index. It then records cdbSize as the command length and copies that many bytes into the
		/// fixed Cdb array; Array.Copy throws if cdbSize exceeds that array's length.
		/// </summary>
		public int SetBufferCDB(byte[] cdb, int cdbSize)
		{
            passThroughBuffer.PassThrough.Lun = cdb[ConstantPool.GetInt(784)];
            passThroughBuffer.PassThrough.CdbLength = (byte)cdbSize;
            Array.Copy(cdb, ConstantPool.GetInt(788), passThroughBuffer.PassThrough.Cdb, ConstantPool.GetInt(792), cdbSize);
			return ConstantPool.GetInt(796);
		}

		/// <summary>
		/// Builds a pool-sized command block with two fixed bytes, lun, and four shifted and masked
		/// bytes of a block number. It then pins readData, fills the header and sends it with
		/// DeviceIoControl on UpdateState.BufferPointer. Returns one pool value on success and
		/// another otherwise.
		/// </summary>
		public unsafe int ReadSCSI_Data(byte[] readData, uint lun, uint address, uint blockSize)
		{
            int result;
            byte[] cdb;
            uint bytesReturnedValue;
			uint _address;
            uint inSize;
            uint outSize;
            IntPtr inBuffer;
            IntPtr outBuffer;
            UIntPtr bytesReturned = default(UIntPtr);
			byte[] tempData = new byte[ConstantPool.GetInt(800)];
			tempData[ConstantPool.GetInt(804)] = (byte)ConstantPool.GetInt(808);
			tempData[ConstantPool.GetInt(812)] = (byte)ConstantPool.GetInt(816);
			cdb = tempData;
			// For lun 0 and two other pool values, the address is divided by blockSize unless it
			// equals a pool value, which passes through unchanged; other luns divide by a fixed
			// pool divisor. Example: address 4096 with blockSize 512 gives block 8. A blockSize of
			// 0 on the dividing path throws DivideByZeroException.
			if (lun == 0u || ((int)lun == ConstantPool.GetInt(820) || (int)lun == ConstantPool.GetInt(824)))
			{
                _address = address;
                if ((int)_address != ConstantPool.GetInt(828))
				{
                    _address = address / blockSize;
                }
			}
			else
			{
                _address = address / (uint)ConstantPool.GetInt(832);
			}
			cdb[ConstantPool.GetInt(836)] = (byte)lun;
			cdb[ConstantPool.GetInt(840)] = (byte)((int)(_address >> ConstantPool.GetInt(844)) & ConstantPool.GetInt(848));
			cdb[ConstantPool.GetInt(852)] = (byte)((int)(_address >> ConstantPool.GetInt(856)) & ConstantPool.GetInt(860));
			cdb[ConstantPool.GetInt(864)] = (byte)((int)(_address >> ConstantPool.GetInt(868)) & ConstantPool.GetInt(872));
			cdb[ConstantPool.GetInt(876)] = (byte)((int)_address & ConstantPool.GetInt(880));

            // Must precede SetBufferCDB, because SetBufferData clears the header including Cdb;
            // the reverse order would erase the command.
            SetBufferData(readData, ConstantPool.GetInt(884), (int)lun);
            SetBufferCDB(cdb, cdb.Length);
            inSize = (uint)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_MODIFIED_));
			outSize = (uint)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_MODIFIED_));
			inBuffer = IntPtr.Zero;
			outBuffer = IntPtr.Zero;
            bytesReturned = new UIntPtr(&bytesReturnedValue);
			result = ConstantPool.GetInt(888);
			try
			{
				// The finally block frees both buffers even if allocation or marshalling throws;
				// FreeHGlobal does nothing for IntPtr.Zero, so a buffer not yet allocated is fine.
				inBuffer = Marshal.AllocHGlobal((int)inSize);
				Marshal.StructureToPtr(passThroughBuffer, inBuffer, ConstantPool.GetInt(892) != 0);
				outBuffer = Marshal.AllocHGlobal((int)outSize);
				if (DeviceIoControl(UpdateState.BufferPointer, (uint)ConstantPool.GetInt(896), inBuffer, inSize, outBuffer, outSize, bytesReturned, IntPtr.Zero))
				{
                    // The reply replaces passThroughBuffer's fields, including ScsiStatus and
                    // ucSenseBuf, so they can be inspected after the call.
                    Marshal.PtrToStructure(outBuffer, passThroughBuffer);
                    result = ConstantPool.GetInt(900);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(inBuffer);
				Marshal.FreeHGlobal(outBuffer);
			}
			return result;
		}

        /// <summary>
        /// Follows the same steps as ReadSCSI_Data, with its own pool values for the fixed command
        /// bytes, data direction, control code and results. writeData stays pinned until the next
        /// SetBufferData call.
        /// </summary>
        public unsafe int WriteSCSI_Data(byte[] writeData, uint lun, uint address, uint blockSize)
		{
            int result;
            byte[] cdb;
            uint bytesReturnedValue;
            uint _address;
            uint inSize;
            uint outSize;
            IntPtr inBuffer;
            IntPtr outBuffer;
            UIntPtr bytesReturned = default(UIntPtr);
            byte[] tempData = new byte[ConstantPool.GetInt(904)];
            tempData[ConstantPool.GetInt(908)] = (byte)ConstantPool.GetInt(912);
            tempData[ConstantPool.GetInt(916)] = (byte)ConstantPool.GetInt(920);
            cdb = tempData;
            // Same address conversion as in ReadSCSI_Data, including the division by zero when
            // blockSize is 0.
            if (lun == 0u || ((int)lun == ConstantPool.GetInt(924) || (int)lun == ConstantPool.GetInt(928)))
            {
                _address = address;
                if ((int)address != ConstantPool.GetInt(932))
				{
                    _address = address / blockSize;
                }
            }
            else
            {
                _address = address / (uint)ConstantPool.GetInt(936);
            }
            cdb[ConstantPool.GetInt(940)] = (byte)lun;
            cdb[ConstantPool.GetInt(944)] = (byte)((int)(_address >> ConstantPool.GetInt(948)) & ConstantPool.GetInt(952));
            cdb[ConstantPool.GetInt(956)] = (byte)((int)(_address >> ConstantPool.GetInt(960)) & ConstantPool.GetInt(964));
            cdb[ConstantPool.GetInt(968)] = (byte)((int)(_address >> ConstantPool.GetInt(972)) & ConstantPool.GetInt(976));
            cdb[ConstantPool.GetInt(980)] = (byte)((int)_address & ConstantPool.GetInt(984));
            SetBufferData(writeData, ConstantPool.GetInt(988), (int)lun);
            SetBufferCDB(cdb, cdb.Length);
			inSize = (uint)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_MODIFIED_));
			outSize = (uint)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_MODIFIED_));
			inBuffer = IntPtr.Zero;
			outBuffer = IntPtr.Zero;
			bytesReturned = new UIntPtr(&bytesReturnedValue);
			result = ConstantPool.GetInt(992);
			try
			{
				inBuffer = Marshal.AllocHGlobal((int)inSize);
				Marshal.StructureToPtr(passThroughBuffer, inBuffer, ConstantPool.GetInt(996) != 0);
				outBuffer = Marshal.AllocHGlobal((int)outSize);
				if (DeviceIoControl(UpdateState.BufferPointer, (uint)ConstantPool.GetInt(1000), inBuffer, inSize, outBuffer, outSize, bytesReturned, IntPtr.Zero))
				{
                    Marshal.PtrToStructure(outBuffer, passThroughBuffer);
					result = ConstantPool.GetInt(1004);
				}
            }
			finally
			{
				Marshal.FreeHGlobal(inBuffer);
                Marshal.FreeHGlobal(outBuffer);
			}
			return result;
		}

        /// <summary>
        /// Fills the pass-through header for one request. data stays pinned until the next call,
        /// so the device can reach it while the request runs.
        /// </summary>
        public unsafe int SetBufferData(byte[] data, int dataIn, int lun)
        {
            // Only one buffer is pinned at a time; the previous pin is released before the new
            // array is pinned.
            if (pinnedData.IsAllocated)
            {
                pinnedData.Free();
            }
            pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
            passThroughBuffer.clear();
            // Length is the marshalled size of the inner header alone, not of the wrapper with its
            // sense buffer.
            passThroughBuffer.PassThrough.Length = (ushort)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_));
            passThroughBuffer.PassThrough.Lun = (byte)lun;
            passThroughBuffer.PassThrough.DataIn = (byte)dataIn;
            // The whole array is transferred, so callers size the array to the request;
            // ReadDeviceInfo, for example, reads exactly data.Length bytes.
            passThroughBuffer.PassThrough.DataTransferLength = (uint)data.Length;
            passThroughBuffer.PassThrough.DataBuffer = (void*)pinnedData.AddrOfPinnedObject();
            // In the Windows pass-through header this value is counted in seconds.
            passThroughBuffer.PassThrough.TimeOutValue = 10;
            passThroughBuffer.PassThrough.SenseInfoLength = (byte)passThroughBuffer.ucSenseBuf.Length;
            // Sense data sits after the header and the four-byte Filler in the wrapper. Example:
            // if the header marshals to 48 bytes, sense starts at offset 52.
            passThroughBuffer.PassThrough.SenseInfoOffset = (uint)(passThroughBuffer.PassThrough.Length + sizeof(uint));
            return 1;
        }

        /// <summary>
        /// Pin for the current transfer buffer. DataBuffer holds its address, so it has to stay
        /// allocated until the request completes.
        /// </summary>
        private GCHandle pinnedData;

        /// <summary>
        /// Reads the identity block: lun 0, address 0.
        /// </summary>
        public int ReadDeviceInfo(byte[] data)
        {
            // Passes on ReadSCSI_Data's pool result, which ConnectionCheck compares with its own
            // pool value.
            return ReadSCSI_Data(data, 0, 0, 512);
        }

        /// <summary>
        /// Acquires the shared UpdateState.SyncRoot lock and releases it at once, with try/finally
        /// guaranteeing Monitor.Exit. The call blocks while another thread holds that lock.
        /// </summary>
        public void test()
        {
            object syncObject;
            Monitor.Enter(syncObject = UpdateState.SyncRoot);
            try
            {
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
        }

		private static class IoControlCodes
		{
            public static uint Code01;
            public static uint Code02;
            public static uint Code03;
            public static uint Code04;
            public static byte Code05;
            public static byte Code06;
            public static byte Code07;
            public static uint Code08;
            public static uint Code09;
            public static uint Code10;
            public static uint Code11;
            public static uint Code12;
            public static uint Code13;
            public static uint Code14;
            public static uint Code15;
            public static uint Code16;
            public static uint Code17;
            public static uint Code18;
            public static uint Code19;
            public static uint Code20;
            public static uint Code21;
            public static uint Code22;
            public static uint Code23;
            public static uint Code24;
            public static uint Code25;
            /// <summary>
            /// Ignores both arguments and returns whether a pool value is nonzero.
            /// </summary>
            public static bool IsSupported(IntPtr a, uint b)
            {
                return ConstantPool.GetInt(1048) != 0;
            }
        }

        /// <summary>
        /// Sequential layout, so the marshaller writes fields in this order. DataBuffer is a raw
        /// pointer, so its size and the padding around it follow the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class _SCSI_PASS_THROUGH_DIRECT_
        {
            public ushort Length;
            public byte ScsiStatus;
            public byte PathId;
            public byte TargetId;
            public byte Lun;
            public byte CdbLength;
            public byte SenseInfoLength;
            public byte DataIn;
            public uint DataTransferLength;
            public uint TimeOutValue;
            public unsafe void* DataBuffer;
            public uint SenseInfoOffset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Cdb;
            public _SCSI_PASS_THROUGH_DIRECT_()
            {
                Cdb = new byte[ConstantPool.GetInt(1052)];
            }
        }

        /// <summary>
        /// Header followed by a four-byte Filler and a sense buffer, matching the sense offset
        /// computed in SetBufferData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class _SCSI_PASS_THROUGH_DIRECT_MODIFIED_
        {
            public _scsi_io_._SCSI_PASS_THROUGH_DIRECT_ PassThrough = new _scsi_io_._SCSI_PASS_THROUGH_DIRECT_();
            public uint Filler;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] ucSenseBuf = new byte[ConstantPool.GetInt(1104)];
            public _SCSI_PASS_THROUGH_DIRECT_MODIFIED_()
            {
            }
            /// <summary>
            /// Resets most header fields and both arrays to pool values. DataIn, DataTransferLength
            /// and TimeOutValue are left alone here; SetBufferData sets them right after.
            /// </summary>
            public unsafe void clear()
            {
                PassThrough.Length = (ushort)ConstantPool.GetInt(1056);
                PassThrough.ScsiStatus = (byte)ConstantPool.GetInt(1060);
                PassThrough.PathId = (byte)ConstantPool.GetInt(1064);
                PassThrough.Lun = (byte)ConstantPool.GetInt(1068);
                PassThrough.SenseInfoLength = (byte)ConstantPool.GetInt(1072);
                PassThrough.TargetId = (byte)ConstantPool.GetInt(1076);
                PassThrough.DataBuffer = (void*)IntPtr.Zero;
                PassThrough.SenseInfoOffset = (uint)ConstantPool.GetInt(1080);
                Array.Clear(PassThrough.Cdb, ConstantPool.GetInt(1084), PassThrough.Cdb.Length);
                PassThrough.CdbLength = (byte)ConstantPool.GetInt(1088);
                Filler = (uint)ConstantPool.GetInt(1092);
                Array.Clear(ucSenseBuf, ConstantPool.GetInt(1096), ucSenseBuf.Length);
            }
            /// <summary>
            /// Sums a pool start value, the header's marshalled size, Filler's four bytes and the
            /// sense array's managed length. Example: a start of 0, a 48-byte header and a 128-byte
            /// sense array give 180. Reads and writes size their buffers with Marshal.SizeOf of the
            /// whole class instead.
            /// </summary>
            public uint GetSize()
            {
                uint size = (uint)ConstantPool.GetInt(1100);
                size += (uint)Marshal.SizeOf(typeof(_SCSI_PASS_THROUGH_DIRECT_));
                size += (uint)Marshal.SizeOf(Filler);
                size += (uint)ucSenseBuf.Length;
                return size;
            }
        }
    }
}

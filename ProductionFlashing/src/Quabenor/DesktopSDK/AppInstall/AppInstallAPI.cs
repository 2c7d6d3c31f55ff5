/*
 * P/Invoke bindings to the native AppInstall.dll, which installs firmware and application bundles
 * onto pens. Enums carry result codes and install flags, sequential-layout classes mirror the
 * native structures, and the extern functions take them across the boundary. A bundle opened with
 * insLoadBundle yields a BundleHandle that insVerifyBundle, insStartInstall and insReleaseBundle
 * take; the *File variants take the bundle path instead. Progress arrives through
 * PenUpdateProgressCallback.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Quabenor.DesktopSDK.PenComm;

namespace Quabenor.DesktopSDK.AppInstall
{
	public class AppInstallAPI
	{
		private const string APPINSTALL_DLL_NAME = "AppInstall.dll";

		public const int MAX_PATH = 260;
		public const int MAX_BND_GROUP_NAME_LEN = 260;

		/// <summary>
		/// Zero is success, one means nothing needed installing, and negatives are failures grouped
		/// by range: general, bundle (-100s), install and verify (-200s), DRM (-300s), pen stall,
		/// and unexpected.
		/// </summary>
		public enum InsResCode
		{
			LS_INS_SUCCESS = 0,
			LS_INS_NOT_INSTALL = 1, //!< no needs to be installed

			LS_INS_FAILED = -1,
			LS_INS_ABORT = -2,			//!< User invoke an abort
			LS_INS_OUT_OF_MEMORY = -3,
			LS_INS_FILE_OPEN_ERROR = -4,
			LS_INS_INVALID_DATA = -5,
			LS_INS_PENCOMM_ERROR = -6,
			LS_INS_NOT_FOUND = -7,

			LS_INS_BND_XML_ERROR = -100, //!< bundle.xml is internal error
			LS_INS_BND_ZIP_ERROR = -101, //!< bundle package error
			LS_INS_BND_UNRECOGNIZED_ITEM = -102, //!< unrecognized item in bundle
			LS_INS_BND_INVALID_HANDLE = -103, //!< invalid bundle package
			LS_INS_BND_INVALID = -104, //!< invalid bundle.

			LS_INS_INSTALL_FW_ERROR = -200,
			LS_INS_INSTALL_APP_ERROR = -201,
			LS_INS_VERIFY_FAILED = -202, //!< verifies failed

			LS_INS_DRM_VERIFY_ERROR = -300, //!< Base for DRM results
			LS_INS_INVALID_CFG = -301,
			LS_INS_RES_INVALID_CERT = -302, //!< invalid certificate for verfication
			LS_INS_NO_DRM_INFO = -303,
			LS_INS_INVALID_SIGNATURE = -304,
			LS_INS_NOT_FOUND_CERT = -305,
			LS_INS_INVALID_SUBJECT = -306,
			LS_INS_NOT_VERIFIED = -307,

			LS_INS_PEN_STALL = -1000,

			LS_INS_UNEXPECTED_ERROR = -9999
		}

		/// <summary>
		/// The values are distinct bits, so they are ORed into PenUpdateCfg.installModes: firmware
		/// plus apps is 0x1 | 0x02 = 3, and forced is 0x13.
		/// </summary>
		public enum InsInstallMode
		{
			InsMode_InstallFirmware = 0x1,
			InsMode_InstallApps = 0x02,
			InsMode_ForceInstall = 0x10
		}

		/// <summary>
		/// Cdecl matches the native caller. The delegate passed to the native side must stay
		/// referenced while installs run, or the garbage collector may reclaim it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int PenUpdateProgressCallback(
			PenHandle penHandle,
			[In, MarshalAs(UnmanagedType.LPStruct)] PenUpdateProgressCallbackInfo progressInfo,
			IntPtr userData);

		/// <summary>
		/// Wraps the native int handle. Equality compares only that int, and Zero() gives handle 0,
		/// as default(BundleHandle) does.
		/// </summary>
		public struct BundleHandle
		{
			private int _bundleHandle;

			/// <summary>
			/// Explicit, so a raw int needs a cast to become a handle, while reading the int back
			/// is implicit.
			/// </summary>
			public static explicit operator BundleHandle(int i)
			{
				BundleHandle bundleHandle;
				bundleHandle._bundleHandle = i;
				return bundleHandle;
			}

			public static implicit operator int(BundleHandle bundleHandle)
			{
				return bundleHandle._bundleHandle;
			}

			public static bool operator ==(BundleHandle bundleHandle1, BundleHandle bundleHandle2)
			{
				return bundleHandle1._bundleHandle == bundleHandle2._bundleHandle;
			}

			public static bool operator !=(BundleHandle bundleHandle1, BundleHandle bundleHandle2)
			{
				return bundleHandle1._bundleHandle != bundleHandle2._bundleHandle;
			}

			public override bool Equals(Object obj)
			{
				//Check for null and compare run-time types.
				if( !(obj is BundleHandle) )
				{
					return false;
				}
				else
				{
					return this == (BundleHandle)obj;
				}
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public static BundleHandle Zero()
			{
				BundleHandle bundleHandle;
				bundleHandle._bundleHandle = 0;
				return bundleHandle;
			}

			public override string ToString()
			{
				return _bundleHandle.ToString();
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public class InsVersion
		{
			/// <summary>
			/// The marshaller copies exactly four uints, so the array must hold four elements when
			/// passed in.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
			public uint[] Version;
		}

		[StructLayout(LayoutKind.Sequential)]
		public class BundleItemProperty
		{
			public string key;
			public string value;
		}

		/// <summary>
		/// Field order and count must match the native struct. The private transferOrder still
		/// occupies its slot, and removing it would shift every later field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class BundleItemInfo
		{
			public string filePath;
			public string name;
			public string guid;
			public string version;
			public string action;
			public string fileType;
			private int transferOrder;
			/// <summary>
			/// Left as a raw pointer so the marshaller does not copy it; propertyCount goes with
			/// it.
			/// </summary>
			public IntPtr properties;
			public int propertyCount;
		};

		/// <summary>
		/// The progress and total fields cover the whole bundle, and itemProgress and itemTotal
		/// cover the item in itemInfo.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class PenUpdateProgressCallbackInfo
		{
			public InsResCode errorCode;
			public UInt64 penId;
			public BundleItemInfo itemInfo; // contains current item information
			public string bundle;
			public string group;
			public UInt64 progress;
			public UInt64 total;
			public UInt64 itemProgress;
			public UInt64 itemTotal;
			public UInt64 itemStartTime;
		};

		[StructLayout(LayoutKind.Sequential)]
		public class PenUpdateCfg
		{
			public int installModes;
			/// <summary>
			/// A raw pointer to certificate data whose length is certsLen.
			/// </summary>
			public IntPtr certs;
			public int certsLen;
			public string groupName;
		};

		/// <summary>
		/// Strings marshal as ANSI, and SetLastError lets callers read the native error through
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insSetupLog(bool enable, [MarshalAs(UnmanagedType.LPStr)] string logFile, UInt64 maxSize);

		/// <summary>
		/// The handle is written back through ref; pair it with insReleaseBundle.
		/// </summary>
		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insLoadBundle(string bundleFile, ref BundleHandle bundleHandle);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insReleaseBundle(BundleHandle bundleHandle);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insVerifyBundle(BundleHandle bundleHandle, [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenUpdateCfg config);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insVerifyBundleFile(string bundleFile, [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenUpdateCfg config);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insStartInstall(ref PenHandle penHandle, BundleHandle bundleHandle, [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenUpdateCfg config,
			PenUpdateProgressCallback progressCallback, IntPtr userData);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insRemoveGroup(PenHandle penHandle, string groupName, PenUpdateProgressCallback progressCallback, IntPtr userData);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insStartInstallFile(ref PenHandle penHandle, string bundleFile, [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenUpdateCfg config, 
			PenUpdateProgressCallback progressCallback, IntPtr userData);

		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insAbortAll();

		/// <summary>
		/// Takes a pen id of the same UInt64 type as penId in the progress info.
		/// </summary>
		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insAbort(UInt64 penId);

		/// <summary>
		/// verLen gives the native side the size of verText, so pass the StringBuilder's capacity.
		/// </summary>
		[DllImport(APPINSTALL_DLL_NAME, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern InsResCode insGetVersion([In, Out, MarshalAs(UnmanagedType.LPStruct)] InsVersion version,
			StringBuilder verText, int verLen);
	}
}

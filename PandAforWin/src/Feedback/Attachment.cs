/*
 * Builds a feedback attachment from the local log file and system details, stored in properties
 * that serialize under the JSON names "log", "cpu", "os" and "drives". The internal constructor
 * collects each section only when its flag in AttachmentOptions is set. The log is read from disk
 * and Base64-encoded. Processor and OS details come from WMI queries, and each returned instance
 * becomes one dictionary of fixed property names. Drive details come from DriveInfo. The public
 * parameterless constructor passes AttachmentOptions.None, so it yields an empty log string and
 * three empty lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.Json.Serialization;

namespace PandA.Feedback
{
	public sealed class AttachmentContent
	{
		private const string
			CLASS_CPU = "Win32_Processor",
			CLASS_OS  = "Win32_OperatingSystem";

		[JsonPropertyName("log")]
		public string Log { get; set; }
		[JsonPropertyName("cpu")]
		public List<Dictionary<string, object>> Cpu { get; set; }
		[JsonPropertyName("os")]
		public List<Dictionary<string, object>> OS { get; set; }
		[JsonPropertyName("drives")]
		public List<Dictionary<string, object>> Drives { get; set; }

		public AttachmentContent()
			: this(AttachmentOptions.None)
		{
		}

		internal AttachmentContent(AttachmentOptions options)
		{
			if (options.LogFile)
			{
				// FileShare.ReadWrite lets the log be read while another handle still has it open
				// for writing. The relative path resolves against the current working directory,
				// and FileMode.Open throws FileNotFoundException when the file is absent.
				using var stream = new FileStream("./log.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				using var reader = new StreamReader(stream, Encoding.UTF8);
				string text = reader.ReadToEnd();
				// Decoding and then re-encoding means the Base64 text holds UTF-8 without any
				// byte-order mark that StreamReader consumed.
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				Log = Convert.ToBase64String(bytes);
			}
			else
				Log = string.Empty;

			// Each list is created even when its flag is off, so serialization emits an empty
			// array rather than null.
			Cpu = new List<Dictionary<string, object>>();
			if (options.CpuInfo)
			{
				DebugAssist.DebugPrint("Collecting CPU information.");
				foreach (ManagementBaseObject mbo in GetSearcher(CLASS_CPU).Get())
				{
					// Every WMI instance, such as each processor socket, adds one dictionary keyed
					// by these names, holding the raw WMI values.
					string[] ITEMS =
					{
						"Name",
						"DeviceID",
						"Manufacturer",
						"MaxClockSpeed",
						"CurrentClockSpeed",
						"CurrentVoltage",
						"Caption",
						"NumberOfCores",
						"NumberOfEnabledCore",
						"NumberOfLogicalProcessors",
						"ThreadCount",
						"Architecture",
						"Family",
						"ProcessorType",
						"Characteristics",
						"AddressWidth"
					};

					Dictionary<string, object> dictionary = new();
					foreach (string item in ITEMS)
						dictionary[item] = mbo[item];
					Cpu.Add(dictionary);
				}
			}

			OS = new List<Dictionary<string, object>>();
			if (options.OSInfo)
			{
				DebugAssist.DebugPrint("Collecting OS information.");
				foreach (ManagementBaseObject mbo in GetSearcher(CLASS_OS).Get())
				{
					string[] ITEMS =
					{
						"Caption",
						"WindowsDirectory",
						"ProductType",
						"SystemDirectory",
						"CountryCode",
						"CurrentTimeZone",
						"OSType",
						"Version"
					};

					Dictionary<string, object> dictionary = new();
					foreach (string item in ITEMS)
						dictionary[item] = mbo[item];
					OS.Add(dictionary);
				}
			}

			Drives = new List<Dictionary<string, object>>();
			if (options.DriveInfo)
			{
				DebugAssist.DebugPrint("Collecting drives information.");
				var drives = DriveInfo.GetDrives();
				foreach (var drive in drives)
				{
					// Name and Type are recorded for every drive, but label, format and sizes only
					// when IsReady, because those DriveInfo members throw IOException on a drive
					// that is not ready, such as an empty optical drive.
					var info = new Dictionary<string, object>
					{
						["Name"] = drive.Name,
						["Type"] = drive.DriveType
					};

					if (drive.IsReady)
					{
						info["VolumeLabel"] = drive.VolumeLabel;
						info["FileSystem"] = drive.DriveFormat;
						info["AvailableFreeSpace"] = drive.AvailableFreeSpace;
						info["TotalFreeSpace"] = drive.TotalFreeSpace;
						info["TotalSize"] = drive.TotalSize;
						info["RootDirectory"] = drive.RootDirectory.FullName;
					}

					Drives.Add(info);
				}
			}
		}

		/// <summary>
		/// Builds a WQL query that returns all properties of every instance of the named WMI class.
		/// </summary>
		private static ManagementObjectSearcher GetSearcher(string name) => new($"select * from {name}");
	}

	/// <summary>
	/// Flags for the sections to collect; None is the default value with all four flags false.
	/// </summary>
	internal struct AttachmentOptions
	{
		internal static readonly AttachmentOptions None = new();
		internal bool LogFile { get; set; }
		internal bool CpuInfo { get; set; }
		internal bool OSInfo { get; set; }
		internal bool DriveInfo { get; set; }

		internal AttachmentOptions(bool logFile, bool cpuInfo, bool osInfo, bool driveInfo)
		{
			this.LogFile = logFile;
			this.CpuInfo = cpuInfo;
			this.OSInfo = osInfo;
			this.DriveInfo = driveInfo;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Xml;

namespace ProductionFlashing.Configuration
{
	/// <summary>
	/// This class hold the setup configuration of the production flashing app.
	/// This class can load the configuration from file CONFIG_FILE (config.xml).
	/// If the file is loaded successfully, the app will be setup automatically.
	/// Otherwise, the default setup configuration will be used.
	/// </summary>
	public class FlashingConfig
	{
		/// <summary>
		/// The configuration file name
		/// </summary>
		private const string CONFIG_FILE = "config.xml";

		/// <summary>
		/// Selected tab: Bundle tab or Advanced tab
		/// </summary>
		private string selectTab;

		/// <summary>
		/// Available in bundle tab
		/// </summary>
		private BundleTabConfig bundleTab = new BundleTabConfig();

		/// <summary>
		/// Available in Advanced tab
		/// </summary>
		private AdvancedTabConfig advancedTab = new AdvancedTabConfig();

		/// <summary>
		/// Reset after flashing
		/// </summary>
		private bool masterReset = false;

		/// <summary>
		/// Use this field to check flashing mode.
		/// False: normal mode
		/// True: reconfigured mode
		/// </summary>
		private static bool reconfigMode = false;

		/// <summary>
		/// Static, so it is shared by every instance; Load sets it to true as soon as the config
		/// file is found, even if parsing fails afterwards.
		/// </summary>
		public static bool ReconfigMode
		{
			get
			{
				return reconfigMode;
			}
			set
			{
				reconfigMode = value;
			}
		}

		/// <summary>
		/// The interface to get and set variable selectTab
		/// </summary>
		public string SelectTab
		{
			get
			{
				return selectTab;
			}
			set
			{
				selectTab = value;
			}
		}

		/// <summary>
		/// The interface to get and set variable bundleTab
		/// </summary>
		public BundleTabConfig BundleTab
		{
			get
			{
				return bundleTab;
			}
			set
			{
				bundleTab = value;
			}
		}

		/// <summary>
		/// The interface to get and set variable advancedTab
		/// </summary>
		public AdvancedTabConfig AdvancedTab
		{
			get
			{
				return advancedTab;
			}
			set
			{
				advancedTab = value;
			}
		}

		/// <summary>
		/// The interface to get and set variable masterReset
		/// </summary>
		public bool MasterReset
		{
			get
			{
				return masterReset;
			}
			set
			{
				masterReset = value;
			}
		}

		/// <summary>
		/// This method get the first child node in node that match name
		/// </summary>
		/// <param name="node">The node</param>
		/// <param name="name">The node name</param>
		/// <returns>The child node, null on nothing</returns>
		private XmlNode GetFirstChildNode(XmlNode node, string name)
		{
			// Matches the exact, case-sensitive element name and returns only the first match;
			// duplicates after it are ignored.
			foreach (XmlNode childNode in node)
			{
				if (childNode.Name.Equals(name))
					return childNode;
			}
			return null;
		}

		/// <summary>
		/// This method will load the flashing configuration from config.xml if this file exists:
		/// - if the file loaded succesfully, all variables will be configured as the content of the file
		/// - if the file doesn't exist, the program will run with default configuration.
		/// </summary>
		/// <returns>True: configuration file exists (loaded, or defaults applied on load failure), false: forced normal mode or file does not exist.</returns>
		public bool Load()
		{
			// Check if command line argument forces to use normal mode
			string[] args = Environment.GetCommandLineArgs();

			// Index 0 is the executable path, so the scan starts at 1; "-n" takes precedence over
			// any config file.
			for (int i = 1; i < args.Length; ++i)
			{
				if (args[i].Equals("-n"))
				{
					GARTATRO.Common.Util.Logger.Logger.LogCategory(string.Format("Force running in normal mode"), "FlashingConfig");

					// run with normal mode
					return false;
				}
			}

			try
			{
				// Check if config file exists
				if (!System.IO.File.Exists(CONFIG_FILE))
				{
					GARTATRO.Common.Util.Logger.Logger.LogCategory(string.Format("Not found {0}. Running in normal mode", CONFIG_FILE),
						"FlashingConfig");

					// run with normal mode
					return false;
				}

				// can be reconfigurable mode
				reconfigMode = true;

				// Load config file
				XmlDocument doc = new XmlDocument();
				// A null resolver stops the document from fetching external DTDs or entities while
				// it loads.
				doc.XmlResolver = null;
				doc.Load(CONFIG_FILE);

				// Get config node
				XmlNode configNode = doc.GetElementsByTagName("Config").Item(0);

				// Get current selected tab
				XmlNode selectTabNode = GetFirstChildNode(configNode, "SelectTab");
				// A missing element makes GetFirstChildNode return null and this dereference
				// throw; the catch below then resets to defaults, so every element named here is
				// effectively required.
				selectTab = selectTabNode.InnerText;

				// Get config master reset
				XmlNode masterResetNode = GetFirstChildNode(configNode, "MasterReset");
				// Only the exact lowercase text "true" enables the option; "True" or "1" read as
				// false.
				masterReset = masterResetNode.InnerText.Equals("true");

				// Get config firmware and applications
				XmlNode firmwareAndAppsNode = GetFirstChildNode(configNode, "FirmwareAndApplications");

				// Get config Bundle tab and Advanced tab
				XmlNode bundleTabNode = GetFirstChildNode(firmwareAndAppsNode, "BundleTab");
				XmlNode advTabNode = GetFirstChildNode(firmwareAndAppsNode, "AdvancedTab");

				// Load bundle tab configuration
				XmlNode bundleFileNode = GetFirstChildNode(bundleTabNode, "BundleFile");
				XmlNode enableFwNode = GetFirstChildNode(bundleTabNode, "EnableFirmware");
				XmlNode enableAppsNode = GetFirstChildNode(bundleTabNode, "EnableApplications");

				bundleTab.BundleFile = bundleFileNode.InnerText;
				bundleTab.EnableFirmware = enableFwNode.InnerText.Equals("true");
				bundleTab.EnableApps = enableAppsNode.InnerText.Equals("true");

				// Load advanced tab configuration
				XmlNode optionNode = GetFirstChildNode(advTabNode, "Options");
				XmlNode advEnableFwNode = GetFirstChildNode(optionNode, "EnableFirmware");
				XmlNode advEnableAppsNode = GetFirstChildNode(optionNode, "EnableApplications");
				XmlNode commonAppsNode = GetFirstChildNode(optionNode, "CommonApps");

				advancedTab.EnableFirmware = advEnableFwNode.InnerText.Equals("true");
				advancedTab.EnableApps = advEnableAppsNode.InnerText.Equals("true");
				advancedTab.CommonApps = commonAppsNode.InnerText;

				XmlNode pensNode = GetFirstChildNode(advTabNode, "Pens");
				// Each child element of Pens is one pen model, and its element name, lowercased,
				// becomes the model name; comments and other nodes are passed over.
				foreach (XmlNode pen in pensNode)
				{
					if (pen.NodeType != XmlNodeType.Element)
						continue;

					XmlNode enableNode = GetFirstChildNode(pen, "Enable");
					XmlNode firmwareNode = GetFirstChildNode(pen, "Firmware");
					XmlNode appsNode = GetFirstChildNode(pen, "Apps");

					PenConfig penConfig = new PenConfig();
					penConfig.Name = pen.Name.ToLower();
					penConfig.Enable = enableNode.InnerText.Equals("true");
					penConfig.Firmware = firmwareNode.InnerText;
					penConfig.Apps = appsNode.InnerText;

					// PenConfigs is appended to and cleared only on a failure, so calling Load
					// twice duplicates the entries.
					advancedTab.PenConfigs.Add(penConfig);
				}

				GARTATRO.Common.Util.Logger.Logger.LogCategory(string.Format("Running in pre-configuration mode"),
						"FlashingConfig");
			}
			// If can not load configuration, log exception and use default configuration
			catch (Exception exception)
			{
				// The fallback resets the tab, bundle and advanced tab settings, the pens and the
				// reset flag.
				selectTab = "Bundle";

				bundleTab.BundleFile = "";
				bundleTab.EnableFirmware = false;
				bundleTab.EnableApps = false;

				advancedTab.EnableFirmware = false;
				advancedTab.EnableApps = false;
				advancedTab.CommonApps = "";
				advancedTab.PenConfigs.Clear();

				masterReset = false;

				GARTATRO.Common.Util.Logger.Logger.LogCategory(string.Format("Cannot load pre-configuration. Exception {0}", exception.ToString()),
						"FlashingConfig");
			}

			// Reached both after a full load and after the fallback, so true means only that the
			// file exists, not that it parsed.
			return true;
		}
	}

	public class BundleTabConfig
	{
		private bool enableFirmware;
		private bool enableApps;
		private string bundleFile;

		public string BundleFile
		{
			get
			{
				return bundleFile;
			}
			set
			{
				bundleFile = value;
			}
		}

		public bool EnableFirmware
		{
			get
			{
				return enableFirmware;
			}
			set
			{
				enableFirmware = value;
			}
		}

		public bool EnableApps
		{
			get
			{
				return enableApps;
			}
			set
			{
				enableApps = value;
			}
		}
	}

	public class PenConfig
	{
		private bool enable;
		private string firmware;
		private string apps;
		private string name;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public bool Enable
		{
			get
			{
				return enable;
			}
			set
			{
				enable = value;
			}
		}

		public string Firmware
		{
			get
			{
				return firmware;
			}
			set
			{
				firmware = value;
			}
		}

		public string Apps
		{
			get
			{
				return apps;
			}
			set
			{
				apps = value;
			}
		}
	}

	public class AdvancedTabConfig
	{
		private bool enableFirmware;
		private bool enableApps;
		private string commonApps;

		private List<PenConfig> penConfigs = new List<PenConfig>();

		public List<PenConfig> PenConfigs
		{
			get
			{
				return penConfigs;
			}
			set
			{
				penConfigs = value;
			}
		}

		public bool EnableFirmware
		{
			get
			{
				return enableFirmware;
			}
			set
			{
				enableFirmware = value;
			}
		}

		public bool EnableApps
		{
			get
			{
				return enableApps;
			}
			set
			{
				enableApps = value;
			}
		}

		public string CommonApps
		{
			get
			{
				return commonApps;
			}
			set
			{
				commonApps = value;
			}
		}
	}
}

/*
 * Lets an operator pick firmware and app sources on either the Bundle or the Advanced tab, then
 * listen for docked pens and run an updater on each one. The constructor loads settings from a
 * config file when one loads, otherwise from the last run, and sets up one or both pen/app
 * controls. The status button switches between idle and running. Starting saves settings, builds
 * the Smartpens object once, subscribes the attach and detach callbacks and starts a one-second
 * display timer. Stopping unsubscribes, aborts and clears the list. FlashingUtil.Pens is shared by
 * the UI, timer and pen callback threads, and penAppInfoCtrl, the active tab's control, decides
 * which updater type and abort call are used.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Quabenor.DesktopSDK.PenComm;

using Quabenor.DesktopSDK.PenComm.Interop;

using GARTATRO.Common.Util.Logger;
using ProductionFlashing.Configuration;
using System.IO;

namespace ProductionFlashing
{
    /// <summary>
    /// Main form for the ProductionFlashing application
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Built on the first start and reused by later starts; on application exit it is set back
        /// to null only if the form was running.
        /// </summary>
        private static Smartpens m_Smartpens = null;

        /// <summary>
        /// Each callback is created once and kept, so every start adds and every stop removes the
        /// same delegate instance on the Smartpens events.
        /// </summary>
        public static Smartpens.SmartpenChangeCallback m_attachedCallback = null;
        public static Smartpens.SmartpenChangeCallback m_detachedCallback = null;
        /// <summary>
        /// Cleared at the top of a start and set when the operator stops listening.
        /// </summary>
        public static bool m_abortOperations = false;

        // Maintain state information on our flashing process
        private bool m_fRunning;  // Flag that shows if we're currently running
        /// <summary>
        /// A new timer is made on each start. System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, which is why the status update marshals itself onto the UI thread.
        /// </summary>
        private System.Timers.Timer m_oDisplayUpdateTimer;  // Timer to manage display updates

        // The currently active pen/app info control
        private IPenAppInfoCtrl penAppInfoCtrl;

        // For managing log files
        public static string m_sLogDir = "";

        // For sharing list between Firmware and App
        private List<PenResourceInfo> penResourceInfosAdvanced
            = new List<PenResourceInfo>()
            { new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_PULSE, "pulse", "P", "", "", Require_Type.Required, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_CHAMELEON, "chameleon", "C", "", "", Require_Type.Required, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_BEETLE, "beetle", "B", "", "", Require_Type.Optional, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_ROACH, "roach", "R", "", "", Require_Type.Optional, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_VECTOR, "vector", "V", "", "", Require_Type.Optional, true, true, true)
            };

        /// <summary>
        /// Same defaults as the Advanced list, but config and last-run values are applied only to
        /// the Advanced list, so the Bundle control starts from these defaults.
        /// </summary>
        private List<PenResourceInfo> penResourceInfosBundle
            = new List<PenResourceInfo>()
            { new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_PULSE, "pulse", "P", "", "", Require_Type.Required, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_CHAMELEON, "chameleon", "C", "", "", Require_Type.Required, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_BEETLE, "beetle", "B", "", "", Require_Type.Optional, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_ROACH, "roach", "R", "", "", Require_Type.Optional, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_VECTOR, "vector", "V", "", "", Require_Type.Optional, true, true, true)
            };

        #region Form Initialization

        /// <summary>
        /// The Constructor
        /// </summary>
        public MainForm()
        {
            // Designer Boilerplate
            InitializeComponent();
            
            // Mono's ListBox refuses a data source while SelectionMode is None; the rows are
            // owner drawn, so One looks the same.
            PenStatusList.SelectionMode = SelectionMode.One;
            // Set the data bindings for potential display updates
            PenStatusList.DataSource = FlashingUtil.Pens;

            // Rows are painted by EventHandler_DrawPenStatusListItem using each updater's own
            // colors and text.
            PenStatusList.DrawMode = DrawMode.OwnerDrawVariable;
            PenStatusList.DrawItem += new DrawItemEventHandler(EventHandler_DrawPenStatusListItem);

            // On exit, running work is aborted and the log is closed.
            Application.ApplicationExit += new EventHandler(EventHandler_ApplicationExit);

            // Add version to title
            Text += "  v" + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Get Local Application Data folder
            m_sLogDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The relative part ends in a separator, so later plain concatenations such as
            // m_sLogDir + "ProductionFlashing.log" land inside this folder rather than beside it.
            m_sLogDir = Path.Combine(m_sLogDir, "Inkwell\\Logs\\");
            // Create if not already exist
            if (!Directory.Exists(m_sLogDir))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(m_sLogDir);
            }
            // specify log settings
            GARTATRO.Common.Util.Logger.Logger.LogFolder = m_sLogDir;
            // Folder and file name are set before ManageLogFile so it acts on this log file.
            GARTATRO.Common.Util.Logger.Logger.LogFileName = "ProductionFlasher_App.log";
            GARTATRO.Common.Util.Logger.Logger.ManageLogFile();

            // Bundle is tab index 0, the tab selected by default; the config branch may switch
            // this to Advanced.
            penAppInfoCtrl = penAppInfo_Bundles;

            #region Read settings (last run or config file)
            // Handle setting initialization
            String commonApps = "";
            String bundleFile = "";
            // These defaults hold when neither the config file nor the last-run info supplies a
            // value.
            bool masterReset = false;

            bool enableFirmwareBundle = true;
            bool enableAppBundle = true;
            bool enableFirmwareAdvanced = true;
            bool enableAppAdvanced = true;

            // Both controls are initialized unless a config file selects one tab, in which case
            // only that tab's control is set up.
            bool allowBundle = true;
            bool allowAdvanced = true;

            FlashingConfig config = new FlashingConfig();
            // When Load fails, settings come from the last run instead and the title gets no
            // pre-configured suffix.
            if (config.Load())
            {
                // Read config file
                // Update common apps
                commonApps = config.AdvancedTab.CommonApps;

                // Bundle file for the Bundle tab
                bundleFile = config.BundleTab.BundleFile;

                enableFirmwareBundle = config.BundleTab.EnableFirmware;
                enableAppBundle = config.BundleTab.EnableApps;
                enableFirmwareAdvanced = config.AdvancedTab.EnableFirmware;
                enableAppAdvanced = config.AdvancedTab.EnableApps;

                masterReset = config.MasterReset;

                // Update peninfos
                foreach (PenResourceInfo ri in penResourceInfosAdvanced)
                {
                    // Pen types missing from the config keep their defaults: enabled, with empty
                    // firmware and app paths.
                    foreach (PenConfig pc in config.AdvancedTab.PenConfigs)
                    {
                        // Matching is by exact, case-sensitive name; break stops at the first
                        // match, so a duplicate entry for "beetle" after the first is ignored.
                        if (pc.Name.Equals(ri.FullName))
                        {
                            ri.Enable = pc.Enable;
                            ri.FirmwareFile = pc.Firmware;
                            ri.AppFolder = pc.Apps;
                            break;
                        }
                    }
                }

                // Select tab
                if (config.SelectTab.ToLower().Equals("bundle"))
                {
                    allowBundle = true;
                    allowAdvanced = false;
                }
                else
                {
                    // Index 1 is the Advanced page, since the Bundle page was added to the tab
                    // control first.
                    tabCtrlFWAPP.SelectedIndex = 1;
                    penAppInfoCtrl = penAppInfo_Advanced;
                    allowBundle = false;
                    allowAdvanced = true;
                }

                // The title suffix marks that settings came from the config file.
                Text += " -- Pre-configured mode";
            }
            else
            {
                // No config file. Read last info
                FlashingUtil.GetLastInfo(ref commonApps, ref bundleFile, penResourceInfosAdvanced, ref masterReset, ref enableFirmwareBundle,
                    ref enableAppBundle, ref enableFirmwareAdvanced, ref enableAppAdvanced);
            }
            // CheckedChanged is already wired, so changing the designer's checked state raises it
            // and runs UpdateUI here; penAppInfoCtrl was assigned above, so that call has a
            // control to read.
            MasterResetCheckbox.Checked = masterReset;

            // A control that is skipped here keeps its designer values and an uninitialized
            // resource list.
            if (allowBundle)
            {
                // BundlePath is set before Initialize, and the Allow flags only after it.
                penAppInfo_Bundles.BundlePath = bundleFile;

                penAppInfo_Bundles.Initialize(penResourceInfosBundle);

                penAppInfo_Bundles.AllowFirmware = enableFirmwareBundle;
                penAppInfo_Bundles.AllowApp = enableAppBundle;
            }

            if (allowAdvanced)
            {
                penAppInfo_Advanced.CommonAppsFolder = commonApps;

                penAppInfo_Advanced.Initialize(penResourceInfosAdvanced);

                penAppInfo_Advanced.AllowFirmware = enableFirmwareAdvanced;
                penAppInfo_Advanced.AllowApp = enableAppAdvanced;
            }
            #endregion

            #region event hookup for pen config changes
            // Hooked after initialization; every handler only refreshes the UI or toggles the
            // master reset and start controls.
            penAppInfo_Advanced.ConfigurationChanged += new PenAppInfoControl_Advanced.NotifyEvent(ConfigurationChanged);
            penAppInfo_Bundles.ConfigurationChanged += new PenAppInfoControl_Bundles.NotifyEvent(ConfigurationChanged);
            penAppInfo_Bundles.EnableAllControls += new PenAppInfoControl_Bundles.NotifyEvent(OnEnableAll);
            penAppInfo_Bundles.DisableAllControls += new PenAppInfoControl_Bundles.NotifyEvent(OnDisableAll);
            #endregion

            #region Init UI

            // m_fRunning is still false here, so this sets the idle button text and enabled state.
            UpdateUI();

            // In reconfig mode, LockUI disables the master reset choice and locks both controls,
            // and tabCtrlFWAPP_Selecting cancels every tab change.
            if(Configuration.FlashingConfig.ReconfigMode)
            {
                LockUI();
            }
            #endregion
        }

        /// <summary>
        /// Disables master reset and asks both pen/app controls to lock themselves.
        /// </summary>
        void LockUI()
        {
            this.MasterResetCheckbox.Enabled = false;
            penAppInfo_Advanced.LockUI();
            penAppInfo_Bundles.LockUI();
        }
        #endregion

        #region User Interface Methods

        /// <summary>
        /// Update the user interface in light of any configuration changes.
        /// </summary>
        private void UpdateUI()
        {
            // Idle state: the config controls are enabled and the button is enabled only when
            // there is something to do and the active control is ready.
            if (!m_fRunning)
            {
                this.MasterResetGroup.Enabled = true;
                this.tabCtrlFWAPP.Enabled = true;

                bool valid = true;
                // Example: master reset unchecked, with firmware and apps both off, gives "Nothing
                // to do" and a disabled button.
                if (!MasterResetCheckbox.Checked 
                    && !penAppInfoCtrl.AllowFirmware
                    && !penAppInfoCtrl.AllowApp)
                {
                    FlashingStatusButton.Text = "Nothing to do. Please enable firmware, master reset or apps.";
                    valid = false;
                }
                else if (!penAppInfoCtrl.Ready)
                {
                    // If master reset is checked but neither firmware nor apps is allowed, none of
                    // these branches match and the button keeps its previous text while being
                    // disabled.
                    if (penAppInfoCtrl.AllowFirmware && penAppInfoCtrl.AllowApp)
                    {
                        FlashingStatusButton.Text = "Set firmware file and applications folder";
                    }
                    else if (penAppInfoCtrl.AllowFirmware)
                    {
                        FlashingStatusButton.Text = "Set firmware file";
                    }
                    else if (penAppInfoCtrl.AllowApp)
                    {
                        FlashingStatusButton.Text = "Set applications folder";
                    }
                    valid = false;
                }

                if (valid)
                {
                    // Only this path enables the button and clears its tooltip.
                    FlashingStatusButton.Text = "Ready (Click to start listening for pens)";
                    FlashingStatusButton.ForeColor = Color.Green;
                    FlashingStatusButton.Enabled = true;
                    FlashingStatusButtonToolTip.SetToolTip(FlashingStatusButton, "");
                }
                else
                {
                    // The text chosen above is left in place; only color and enabled state change.
                    FlashingStatusButton.Enabled = false;
                    FlashingStatusButton.ForeColor = Color.Red;
                }
            }
            else
            {
                // Running state: settings are frozen, and the button stays enabled so a click can
                // stop listening.
                this.MasterResetGroup.Enabled = false;
                this.tabCtrlFWAPP.Enabled = false;

                // The timer's status update replaces this text once ticks begin.
                FlashingStatusButton.Text = "Waiting (Dock a pen to flash it)";
                FlashingStatusButtonToolTip.SetToolTip(FlashingStatusButton, "Click to stop listening for pens");
            }
        }

        /// <summary>
        /// Display a new status on pens.
        /// <para>Called from the DisplayTimerElapsed method</para>
        /// </summary>
        private void EventHandler_StatusUpdate()
        {
            // Required in the case of updating the display from a separate thread
            if (this.PenStatusList.InvokeRequired)
            {
                // Invoke runs this method synchronously on the UI thread and returns after it
                // finishes, so the rest of the body only ever runs there.
                this.Invoke(new UpdateStatusDelegate(EventHandler_StatusUpdate));
                return;
            }

            // See if we're still doing anything
            bool busy = false;
            // Attach, detach and stop code lock the same list, so it cannot change during the scan
            // or the refresh. Monitor locks are re-entrant, so the draw handler can take the lock
            // again if a repaint happens inside Refresh on this thread.
            lock (FlashingUtil.Pens)
            {
                foreach (IPenUpdater pu in FlashingUtil.Pens)
                {
                    // Any state other than None or Finished counts as busy, including Error; the
                    // abort prompt instead treats Error as done.
                    if (pu.State != ProcessState.None && pu.State != ProcessState.Finished)
                    {
                        busy = true;
                        break;
                    }
                }

                // When stopped, the button text is owned by UpdateUI, so it is left alone here.
                if (m_fRunning == true)
                {
                    if (busy)
                    {
                        FlashingStatusButton.Text = "Flashing (Click to abort all)";
                    }
                    else
                    {
                        FlashingStatusButton.Text = "Waiting (Dock a pen to flash it)";
                    }
                }

                // Update the pen status list
                CurrencyManager currencyManager = (CurrencyManager)this.BindingContext[FlashingUtil.Pens];
                // Refresh makes the bound ListBox re-read FlashingUtil.Pens, picking up added or
                // cleared updaters and repainting rows with their current colors.
                currencyManager.Refresh();
            }
        }

        /// <summary>
        /// Periodic timer tick: refresh the pen status display and check the updaters.
        /// </summary>
        /// <param name="sender"></param>
        private void EventHandler_DisplayTimerElapsed(object sender, EventArgs e)
        {
            // Check if there's anything we need to do
            try
            {
                // Each call has its own try, so a failing status refresh does not skip the updater
                // check. Exceptions are caught so later ticks keep running; a failed check is logged.
                EventHandler_StatusUpdate();
            }
            catch (Exception) { }

            // This runs on the timer thread and is not marshalled to the UI thread.
            try
            {
                FlashingUtil.CheckUpdaterStatus(ref m_Smartpens);
            }
            catch (Exception ex)
            {
                // The tick ends here, and the next tick tries again.
                Logger.LogCategory(string.Format("Check updater status failed. Exception: {0}", ex.ToString()), "StatusCheck");
            }
        }

        /// <summary>
        /// The button that starts or stops the process of waiting for pens.
        /// </summary>
        private void FlashingStatusButton_Click(object sender, System.EventArgs e)
        {
            // Start branch.
            if (m_fRunning == false)
            {
                // Cleared before any callbacks are subscribed, so new work is not seen as aborted.
                m_abortOperations = false;

                // Set before the callbacks are wired, so a pen that attaches during setup finds
                // the form running.
                m_fRunning = true;

                // Check initialized
                bool initialized = false;

                // Remember the current settings
                FlashingUtil.SetLastInfo(penAppInfo_Advanced.CommonAppsFolder, penAppInfo_Bundles.BundlePath, penResourceInfosAdvanced,
                    MasterResetCheckbox.Checked, penAppInfo_Bundles.AllowFirmware, penAppInfo_Bundles.AllowApp,
                    penAppInfo_Advanced.AllowFirmware, penAppInfo_Advanced.AllowApp);

                // Only the first start creates the Smartpens object; later starts reuse it and set
                // initialized, which replays attach events below.
                if (m_Smartpens == null)
                {
                    // Initialize the Smartpen database
                    try
                    {
                        // initialize AppInstall
                        Quabenor.DesktopSDK.AppInstall.AppInstallAPI.InsVersion insVersion = new Quabenor.DesktopSDK.AppInstall.AppInstallAPI.InsVersion();
                        // The log path is built by concatenation and relies on m_sLogDir ending in
                        // a separator.
                        Quabenor.DesktopSDK.AppInstall.AppInstallAPI.insSetupLog(true, m_sLogDir + "ProductionFlashing_AppInstall.log", /* default */ 0);
                        StringBuilder version = new StringBuilder(100 /* default */ );
                        // The length passed matches the 100-character capacity given to the
                        // builder.
                        Quabenor.DesktopSDK.AppInstall.AppInstallAPI.insGetVersion(insVersion, version, 100);
                    }
                    catch (Exception ex)
                    {
                        // An AppInstall setup failure is only logged; the Smartpens object is
                        // still created.
                        Logger.LogCategory(string.Format("Initialize AppInstall error {0}", ex.Message), "Initialization");
                    }
                    // initialize smartpenlib
                    DesktopMetaInfo desktopInfo = new DesktopMetaInfo();
                    Version i_version = Assembly.GetExecutingAssembly().GetName().Version;
                    desktopInfo.name = "FlashingTool";
                    desktopInfo.version = i_version.Major + "." + i_version.Minor;
                    desktopInfo.systemInfo = "x86 Windows";
                    m_Smartpens = new Smartpens(true /* use log */, m_sLogDir + "ProductionFlashing.log", desktopInfo);
                }
                else
                {
                    initialized = true;
                }

                if (m_attachedCallback == null)
                {
                    m_attachedCallback = new Smartpens.SmartpenChangeCallback(SmartpenAttachEvent);
                }

                if (m_detachedCallback == null)
                {
                    m_detachedCallback = new Smartpens.SmartpenChangeCallback(SmartpenDetachEvent);
                }

                // Normal and DFU attaches share one handler, and all three detach kinds share
                // another. Each start adds exactly one subscription per event, and the stop branch
                // removes them.
                m_Smartpens.SmartpenAttachNormalEvent += m_attachedCallback;
                m_Smartpens.SmartpenAttachDfuEvent += m_attachedCallback;
                m_Smartpens.SmartpenDetachDfuEvent += m_detachedCallback;
                m_Smartpens.SmartpenDetachNormalEvent += m_detachedCallback;
                m_Smartpens.SmartpenDetachUnknownEvent += m_detachedCallback;


                // Look for any pens currently docked
                FlashingUtil.DoFind(ref m_Smartpens);

                // Start the UI Timer
                m_oDisplayUpdateTimer = new System.Timers.Timer(1000);
                // Ticks every 1000 ms on a thread-pool thread.
                m_oDisplayUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.EventHandler_DisplayTimerElapsed);
                m_oDisplayUpdateTimer.Start();

                // The pen list is cleared on stop, so on a later start each pen already known to
                // m_Smartpens is passed to the attach handler to get an updater again. Copying to
                // an array first keeps the loop off the live collection while handlers run.
                if (initialized)
                {
                    Smartpen[] paPens = new Smartpen[m_Smartpens.Pens.Count];
                    m_Smartpens.Pens.CopyTo(paPens, 0);
                    foreach (Smartpen pen in paPens)
                    {
                        SmartpenAttachEvent(pen);
                    }
                }
            }
            else // m_fRunning == true
            {
                // If anything is still processing, ask the user if he really want to abort. The
                // list is copied under its lock, so the prompt holds no lock while it is open.
                IPenUpdater[] pens;
                // Copying under the lock means the modal prompt below is shown without holding it.
                lock (FlashingUtil.Pens)
                {
                    pens = FlashingUtil.Pens.ToArray();
                }
                foreach (IPenUpdater pu in pens)
                {
                    // Any pen not Finished or Error, including one still in None, triggers the
                    // prompt.
                    if (pu.State != ProcessState.Finished && pu.State != ProcessState.Error)
                    {
                        DialogResult oRes = MessageBox.Show(
                            "There are pens currently being updated.  Are you sure you want to ABORT?",
                            "ABORT Flashing Pens?",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        if (oRes == DialogResult.Cancel)
                        {
                            // Cancel leaves everything running and skips UpdateUI.
                            return;
                        }
                        // At most one prompt is shown, however many pens are busy.
                        break;
                    }
                }

                // Flags change before unsubscribing and aborting, so the form counts as stopped
                // from here on.
                m_fRunning = false;
                m_abortOperations = true;

                // Remove pen callback
                m_Smartpens.SmartpenAttachNormalEvent -= m_attachedCallback;
                // Removing the same delegate instances that were added undoes the subscriptions
                // from the start branch.
                m_Smartpens.SmartpenAttachDfuEvent -= m_attachedCallback;
                m_Smartpens.SmartpenDetachDfuEvent -= m_detachedCallback;
                m_Smartpens.SmartpenDetachNormalEvent -= m_detachedCallback;
                m_Smartpens.SmartpenDetachUnknownEvent -= m_detachedCallback;

                // Stop all updates
                if (penAppInfoCtrl == penAppInfo_Bundles)
                {
                    // The abort call matches the updater type created at attach time:
                    // AppInstallUpdater for the Bundle tab, PenUpdater otherwise.
                    FlashingUtil.AppInstallAbort();
                }
                else
                {
                    FlashingUtil.AbortOperations();
                }

                // Stop Timer
                if (m_oDisplayUpdateTimer != null)
                {
                    // The timer is stopped and unhooked but kept; the next start creates a new
                    // one.
                    m_oDisplayUpdateTimer.Stop();
                    m_oDisplayUpdateTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.EventHandler_DisplayTimerElapsed);
                }

                // Clear pen list
                lock (FlashingUtil.Pens)
                {
                    // Cleared under the lock because attach callbacks add to the same list.
                    FlashingUtil.Pens.Clear();
                }
                // The timer is stopped, so the display is refreshed once here to show the empty
                // list.
                EventHandler_StatusUpdate();
            }

            // Both the start and stop paths end here, switching the button and settings to the new
            // running state.
            UpdateUI();
        }
        #endregion

        #region Event Hookups

        /// <summary>
        /// Aborts work for the active tab's updater type if running, then always closes the log.
        /// </summary>
        private void EventHandler_ApplicationExit(object sender, System.EventArgs e)
        {
            // Clean up stuff
            if (m_fRunning)
            {
                if (penAppInfoCtrl == penAppInfo_Bundles)
                {
                    FlashingUtil.AppInstallAbort();
                }
                else
                {
                    FlashingUtil.AbortOperations();
                }

                if (m_Smartpens != null)
                {
                    // Dropped only when running; an idle form keeps the reference until exit.
                    m_Smartpens = null;
                }
            }

            Logger.CloseLog();
        }

        /// <summary>
        /// Handle drawing a pen status entry
        /// </summary>
        private void EventHandler_DrawPenStatusListItem(object sender, DrawItemEventArgs e)
        {
            // The same lock as the status update, so the row read here cannot be removed mid-draw.
            lock (FlashingUtil.Pens)
            {
                // The guard skips the -1 index a ListBox passes when it has no items, and any
                // index past the current item count.
                if (e.Index >= 0 && e.Index < PenStatusList.Items.Count)
                {

                    IPenUpdater i_Updater = (IPenUpdater)PenStatusList.Items[e.Index];

                    // Pass the DrawBackground method or colors may seem to disappear and then return.
                    e.DrawBackground();

                    Brush oColor;
                    Brush oFontColor;
                    Font oFont = e.Font;

                    // Background and text brushes come from the updater, so the row color follows
                    // its state at each repaint.
                    oColor = i_Updater.HighlightColor;
                    oFontColor = i_Updater.TextColor;

                    e.Graphics.FillRectangle(oColor, e.Bounds);
                    // The row text is the updater's ToString.
                    e.Graphics.DrawString((i_Updater).ToString(), oFont, oFontColor, e.Bounds);
                }
            }
        }
        
        #region pen attached / detached stuff
        /// <summary>
        /// A Smartpen has just been attached to the computer.
        /// </summary>
        void SmartpenAttachEvent(Smartpen pen)
        {
            try
            {
                // Pen state is logged before any other work, so failures below still leave a
                // trace.
                Logger.LogCategory(String.Format("Attach {0}", pen.State().ToString()), "PenAttached");
                IPenUpdater iu = null;
                ulong penID = 0;
                PenTypeInfo penType = new PenTypeInfo();

                // Check if there was an active pen detached before
                iu = FlashingUtil.FindUpdaterForAttachedPen(pen, ref penID, ref penType);

                // A re-attach while an app install runs is left to the running updater, and no new
                // updater or Update call is made.
                if (iu != null && iu.State == ProcessState.AppInstallRunning)
                {
                    // This is just a connect/disconnect event caused by APH stuff.  
                    // We do not need to take any action, this scenario will be handled by the APH
                    return;
                }//if

                // Could be a new pen, so get its ID
                if (iu == null && penID != 0)
                {
                    // Create the information for this pen
                    Logger.LogCategory(String.Format("Creating updater for pen {0}.", penID), "PenAttached");
                    
                    // This is a new pen.  Check if its one we are supposed to update.
                    // If so, create a new PenUpdater and add it to the list
                    try
                    {
                        // Version details are read only for logging; a failure here does not stop
                        // the updater from being created.
                        pen.Hardware.Update();
                        PenVersionInfo penVersionInfo = pen.Hardware.Version;
                        Logger.LogCategory(string.Format("Pen Information before updating: BootloaderSvnRev={0}, SoftwareModified={1}, SoftwareRev={2}, SoftwareSvnBranch={3}, SoftwareSvnRev={4}", 
                            penVersionInfo.BootloaderSvnRev.Trim(), penVersionInfo.SoftwareModified.Trim(), penVersionInfo.SoftwareRev.Trim(), penVersionInfo.SoftwareSvnBranch.Trim(), penVersionInfo.SoftwareSvnRev.Trim()), "PenAttached");
                    }
                    catch (Exception ex)
                    {
                        Logger.LogCategory(string.Format("Failed getting Pen Version Info! Exception {0}", ex.ToString()), "PenAttached");
                    }//try-catch

                    // The first enabled resource whose pen type equals the pen's major type wins.
                    // For example, a pen whose major type is (int)PEN_TYPE_BEETLE, with beetle
                    // enabled, gets beetle's firmware and app folder. With no match, iu stays null
                    // and the pen is ignored.
                    foreach (PenResourceInfo penInfo in penAppInfoCtrl.GetPenResourceInfos())
                    {
                        if (penInfo.Enable && penType.MajorType == (int)penInfo.PenType)
                        {

                            UpdaterCfg i_UpdaterCfg = new UpdaterCfg();

                            i_UpdaterCfg.PenID = penID;
                            i_UpdaterCfg.PenType = penType;
                            // Install is always forced for new updaters.
                            i_UpdaterCfg.ForceInstall = true;

                            i_UpdaterCfg.AllowDFU = penInfo.AllowInstallFirmware;
                            // Master reset is taken from the checkbox as it stands when the pen
                            // attaches.
                            i_UpdaterCfg.AllowMasterReset = MasterResetCheckbox.Checked;
                            i_UpdaterCfg.AllowInstallApps = penInfo.AllowInstallApps;

                            i_UpdaterCfg.AppFolder = penInfo.AppFolder;
                            i_UpdaterCfg.CommonAppFolder = penAppInfoCtrl.CommonAppsFolder;
                            i_UpdaterCfg.FirmwareFile = penInfo.FirmwareFile;
                            i_UpdaterCfg.FirmwareVersion = penInfo.FirmwareInfo.BuildVersion;

                            // The bundle path is copied whichever tab is active.
                            i_UpdaterCfg.BundleFile = penAppInfo_Bundles.BundlePath;

                            // The active tab chooses the updater class, and the stop and exit
                            // paths pick the matching abort call.
                            if (penAppInfoCtrl == penAppInfo_Bundles)
                            {
                                iu = new AppInstallUpdater(pen.PenHandle, i_UpdaterCfg);
                            }
                            else
                            {
                                iu = new PenUpdater(pen.PenHandle, i_UpdaterCfg);
                            }
                            break;
                        }
                    }
                    // Add the item to the list
                    if (iu != null)
                    {
                        // These messages and penlet attributes come from the active control at
                        // attach time.
                        iu.NoFlashingMsg = penAppInfoCtrl.NoFlashingMsg;
                        iu.PenletsAttributes = penAppInfoCtrl.PenletsAttributes;

                        lock (FlashingUtil.Pens)
                        {
                            // Added under the lock shared with the timer and draw handler; the
                            // next tick shows the new row.
                            FlashingUtil.Pens.Add(iu);
                        }
                    }
                }
                else
                {
                    Logger.LogCategory(String.Format("Starting next step in the update process for pen {0}.", penID), "PenAttached");
                }

                // Runs for new updaters and for existing ones found above, where it starts the
                // next step for the re-attached pen.
                if (iu != null)
                {
                    iu.Update(pen.PenHandle);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged, and this attach event causes no further action for the
                // pen.
                Logger.LogCategory(String.Format("PenAttach error {0}", e.Message), "PenAttached");
            }
        }
        
        /// <summary>
        /// A Smartpen has just been detached.
        /// </summary>
        void SmartpenDetachEvent(Smartpen pen)
        {
            try
            {
                Logger.LogCategory(String.Format("Detach {0}", pen.State().ToString()), "PenDetached");
                // FlashingUtil.DetachPen handles the updater side of the removal; errors are only
                // logged.
                FlashingUtil.DetachPen(pen);
            }
            catch (Exception e)
            {
                Logger.LogCategory(String.Format("PenAttach error {0}", e.Message), "PenDetached");
            }
        }
        #endregion

        /// <summary>
        /// User has checked or unchecked master reset.
        /// </summary>
        private void MasterResetCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            // ConfigurationChanged itself calls UpdateUI.
            ConfigurationChanged();
            UpdateUI();
        }

        #endregion

        #region PenAppInfoControl Event Handlers

        /// <summary>
        /// Raised by either pen/app control when its settings change; it re-evaluates the button
        /// state.
        /// </summary>
        void ConfigurationChanged()
        {
            UpdateUI();
        }

        /// <summary>
        /// Disables master reset and the start button while a pen/app control is busy.
        /// </summary>
        void OnDisableAll()
        {
            this.MasterResetCheckbox.Enabled = false;
            this.FlashingStatusButton.Enabled = false;

        }
        /// <summary>
        /// Only the checkbox is re-enabled here; the button's state comes back with the next
        /// UpdateUI.
        /// </summary>
        void OnEnableAll()
        {
            this.MasterResetCheckbox.Enabled = true;
        }
        #endregion

        #region tabCtrlFWAPP tabs events handlers

        private void tabCtrlFWAPP_Selected(object sender, TabControlEventArgs e)
        {
            // Index 0 is the Bundle page and 1 is Advanced, following the order in which the pages
            // were added.
            if (e.TabPageIndex == 0)
            {
                // Bundle
                penAppInfo_Bundles.Sync(penAppInfoCtrl);
                // Sync receives the control that was active before the switch, so the newly shown
                // control can take values from it before it becomes active.
                penAppInfoCtrl = penAppInfo_Bundles;
            }
            else if (e.TabPageIndex == 1)
            {
                // Advanced
                penAppInfo_Advanced.Sync(penAppInfoCtrl);
                penAppInfoCtrl = penAppInfo_Advanced;
            }

            // Readiness and the button text are re-evaluated against the newly active control.
            UpdateUI();
        }

        private void tabCtrlFWAPP_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (FlashingConfig.ReconfigMode)
            {
                // In reconfig mode every tab change is cancelled, keeping the tab chosen at
                // startup.
                e.Cancel = true;
            }
        }
        #endregion

        #region Delegates

        // This allows us to change the display from separate threads.
        private delegate void ResetFinishedDelegate(IPenUpdater oPenUpdater);
        /// <summary>
        /// Used by EventHandler_StatusUpdate to re-enter itself on the UI thread.
        /// </summary>
        private delegate void UpdateStatusDelegate();
        #endregion
    }


}

/*
 * Sets up the main window's tray icon, right-click menu and a 3-second timer, and adds connection
 * helpers: a login retry loop, a session timeout check based on time spent in the background, and
 * a shuffler for the server address list. checkconnectionStateForRetry chooses between a first
 * login and retryLogin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using BrareLor;
using CommandLine;
using Newtonsoft.Json;
using System.Reflection;
using velritix;
namespace velritix {
	public partial class Form1 : Form {
		/// <summary>
		/// Designer-generated. Items are added to contextMenuStrip1 in menu order, and the Lite,
		/// Plus and Pro items share one click handler.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.notifyCtrl = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.controlAPIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.showCaptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fullScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sendToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.logToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.logfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.debugKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.overrideConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tSEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notOvrrideTSEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tseDelayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tseliteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disabledTSEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.devToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mainURLSchemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.generateURLSchemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.decryptURLSchemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.proxySettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.switchServertoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.phoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabletToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serverSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.servermanagementToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.ServerManamentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aAAPermissionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ffLibraryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.liteFFPermisionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.plusFFPermissionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.proFFPermissionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notifcationLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.marketScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.volumeAtPriceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pSIMSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notificationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.silToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.datafileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.phoneoolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.phoneModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rotateScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.SysInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AutomaticUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.exitApplicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyCtrl
			// 
			this.notifyCtrl.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyCtrl.Icon")));
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.newScreenToolStripMenuItem,
			this.controlAPIToolStripMenuItem,
			this.toolStripSeparator5,
			this.reloadToolStripMenuItem,
			this.toolStripSeparator1,
			this.showCaptionToolStripMenuItem,
			this.fullScreenToolStripMenuItem,
			this.alwaysOnTopToolStripMenuItem,
			this.sendToToolStripMenuItem,
			this.toolStripSeparator3,
			this.logToolStripMenuItem,
			this.logfileToolStripMenuItem,
			this.debugKeyToolStripMenuItem,
			this.overrideConfigToolStripMenuItem,
			this.showDataSourceToolStripMenuItem,
			this.devToolsToolStripMenuItem,
			this.mainURLSchemeToolStripMenuItem,
			this.toolStripMenuItem1,
			this.proxySettingsToolStripMenuItem,
			this.toolStripSeparator2,
			this.switchServertoolStripMenuItem,
			this.serverSettingsToolStripMenuItem,
			this.servermanagementToolStripMenuItem,
			this.ServerManamentToolStripMenuItem,
			this.phoneoolStripMenuItem,
			this.phoneModeToolStripMenuItem,
			this.rotateScreenToolStripMenuItem,
			this.toolStripSeparator4,
			this.SysInfoToolStripMenuItem,
			this.AutomaticUpdateToolStripMenuItem,
			this.helpToolStripMenuItem,
			this.aboutToolStripMenuItem,
			this.toolStripSeparator6,
			this.exitApplicationToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(285, 891);
			this.contextMenuStrip1.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuStrip1_Closing);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// newScreenToolStripMenuItem
			// 
			this.newScreenToolStripMenuItem.Name = "newScreenToolStripMenuItem";
			this.newScreenToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.newScreenToolStripMenuItem.Text = "New Screen";
			this.newScreenToolStripMenuItem.Click += new System.EventHandler(this.newScreenToolStripMenuItem_Click);
			// 
			// controlAPIToolStripMenuItem
			// 
			this.controlAPIToolStripMenuItem.Name = "controlAPIToolStripMenuItem";
			this.controlAPIToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.controlAPIToolStripMenuItem.Text = "Control App API";
			this.controlAPIToolStripMenuItem.Click += new System.EventHandler(this.controlAPIToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(281, 6);
			// 
			// reloadToolStripMenuItem
			// 
			this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
			this.reloadToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.reloadToolStripMenuItem.Text = "Reload";
			this.reloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(281, 6);
			// 
			// showCaptionToolStripMenuItem
			// 
			this.showCaptionToolStripMenuItem.Name = "showCaptionToolStripMenuItem";
			this.showCaptionToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.showCaptionToolStripMenuItem.Text = "Show Title Bar";
			this.showCaptionToolStripMenuItem.Click += new System.EventHandler(this.showCaptionToolStripMenuItem_Click);
			// 
			// fullScreenToolStripMenuItem
			// 
			this.fullScreenToolStripMenuItem.Name = "fullScreenToolStripMenuItem";
			this.fullScreenToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.fullScreenToolStripMenuItem.Text = "Full Screen";
			this.fullScreenToolStripMenuItem.Click += new System.EventHandler(this.fullScreenToolStripMenuItem_Click);
			// 
			// alwaysOnTopToolStripMenuItem
			// 
			this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
			this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.alwaysOnTopToolStripMenuItem.Text = "Always on Top";
			this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_Click);
			// 
			// sendToToolStripMenuItem
			// 
			this.sendToToolStripMenuItem.Name = "sendToToolStripMenuItem";
			this.sendToToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.sendToToolStripMenuItem.Text = "Send to";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(281, 6);
			// 
			// logToolStripMenuItem
			// 
			this.logToolStripMenuItem.Name = "logToolStripMenuItem";
			this.logToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.logToolStripMenuItem.Text = "Log";
			this.logToolStripMenuItem.Click += new System.EventHandler(this.logToolStripMenuItem1_Click);
			// 
			// logfileToolStripMenuItem
			// 
			this.logfileToolStripMenuItem.CheckOnClick = true;
			this.logfileToolStripMenuItem.Name = "logfileToolStripMenuItem";
			this.logfileToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.logfileToolStripMenuItem.Text = "Log file";
			this.logfileToolStripMenuItem.Click += new System.EventHandler(this.logfileToolStripMenuItem_Click);
			// 
			// debugKeyToolStripMenuItem
			// 
			this.debugKeyToolStripMenuItem.Name = "debugKeyToolStripMenuItem";
			this.debugKeyToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.debugKeyToolStripMenuItem.Text = "Debug Keys";
			this.debugKeyToolStripMenuItem.Click += new System.EventHandler(this.debugKeyToolStripMenuItem_Click);
			// 
			// overrideConfigToolStripMenuItem
			// 
			this.overrideConfigToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tSEToolStripMenuItem});
			this.overrideConfigToolStripMenuItem.Name = "overrideConfigToolStripMenuItem";
			this.overrideConfigToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.overrideConfigToolStripMenuItem.Text = "Override Config";
			// 
			// tSEToolStripMenuItem
			// 
			this.tSEToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.notOvrrideTSEToolStripMenuItem,
			this.tseDelayToolStripMenuItem,
			this.tseliteToolStripMenuItem,
			this.disabledTSEToolStripMenuItem});
			this.tSEToolStripMenuItem.Name = "tSEToolStripMenuItem";
			this.tSEToolStripMenuItem.Size = new System.Drawing.Size(142, 34);
			this.tSEToolStripMenuItem.Text = "TSE";
			// 
			// notOvrrideTSEToolStripMenuItem
			// 
			this.notOvrrideTSEToolStripMenuItem.Checked = true;
			this.notOvrrideTSEToolStripMenuItem.CheckOnClick = true;
			this.notOvrrideTSEToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.notOvrrideTSEToolStripMenuItem.Name = "notOvrrideTSEToolStripMenuItem";
			this.notOvrrideTSEToolStripMenuItem.Size = new System.Drawing.Size(216, 34);
			this.notOvrrideTSEToolStripMenuItem.Text = "Not override";
			this.notOvrrideTSEToolStripMenuItem.Click += new System.EventHandler(this.notOvrrideTSEToolStripMenuItem_Click);
			// 
			// tseDelayToolStripMenuItem
			// 
			this.tseDelayToolStripMenuItem.CheckOnClick = true;
			this.tseDelayToolStripMenuItem.Name = "tseDelayToolStripMenuItem";
			this.tseDelayToolStripMenuItem.Size = new System.Drawing.Size(216, 34);
			this.tseDelayToolStripMenuItem.Text = "TSE Delay";
			this.tseDelayToolStripMenuItem.Click += new System.EventHandler(this.tseDelayToolStripMenuItem_Click);
			// 
			// tseliteToolStripMenuItem
			// 
			this.tseliteToolStripMenuItem.Name = "tseliteToolStripMenuItem";
			this.tseliteToolStripMenuItem.Size = new System.Drawing.Size(216, 34);
			this.tseliteToolStripMenuItem.Text = "TSE Lite";
			this.tseliteToolStripMenuItem.Click += new System.EventHandler(this.tseLiteToolStripMenuItem_Click);
			// 
			// disabledTSEToolStripMenuItem
			// 
			this.disabledTSEToolStripMenuItem.Name = "disabledTSEToolStripMenuItem";
			this.disabledTSEToolStripMenuItem.Size = new System.Drawing.Size(216, 34);
			this.disabledTSEToolStripMenuItem.Text = "Disabled TSE";
			this.disabledTSEToolStripMenuItem.Click += new System.EventHandler(this.disabledTSEToolStripMenuItem_Click);
			// 
			// showDataSourceToolStripMenuItem
			// 
			this.showDataSourceToolStripMenuItem.Name = "showDataSourceToolStripMenuItem";
			this.showDataSourceToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.showDataSourceToolStripMenuItem.Text = "Show Data Source";
			this.showDataSourceToolStripMenuItem.Click += new System.EventHandler(this.showDataSourceToolStripMenuItem_Click);
			// 
			// devToolsToolStripMenuItem
			// 
			this.devToolsToolStripMenuItem.Name = "devToolsToolStripMenuItem";
			this.devToolsToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.devToolsToolStripMenuItem.Text = "Dev Tools";
			this.devToolsToolStripMenuItem.Click += new System.EventHandler(this.devToolsToolStripMenuItem_Click);
			// 
			// mainURLSchemeToolStripMenuItem
			// 
			this.mainURLSchemeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.generateURLSchemeToolStripMenuItem,
			this.decryptURLSchemeToolStripMenuItem});
			this.mainURLSchemeToolStripMenuItem.Name = "mainURLSchemeToolStripMenuItem";
			this.mainURLSchemeToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.mainURLSchemeToolStripMenuItem.Text = "URL Scheme";
			// 
			// generateURLSchemeToolStripMenuItem
			// 
			this.generateURLSchemeToolStripMenuItem.Name = "generateURLSchemeToolStripMenuItem";
			this.generateURLSchemeToolStripMenuItem.Size = new System.Drawing.Size(287, 34);
			this.generateURLSchemeToolStripMenuItem.Text = "Generate URL Scheme";
			this.generateURLSchemeToolStripMenuItem.Click += new System.EventHandler(this.generateURLSchemeToolStripMenuItem_Click);
			// 
			// decryptURLSchemeToolStripMenuItem
			// 
			this.decryptURLSchemeToolStripMenuItem.Name = "decryptURLSchemeToolStripMenuItem";
			this.decryptURLSchemeToolStripMenuItem.Size = new System.Drawing.Size(287, 34);
			this.decryptURLSchemeToolStripMenuItem.Text = "Decrypt URL Scheme";
			this.decryptURLSchemeToolStripMenuItem.Click += new System.EventHandler(this.decryptURLSchemeToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(281, 6);
			// 
			// proxySettingsToolStripMenuItem
			// 
			this.proxySettingsToolStripMenuItem.Name = "proxySettingsToolStripMenuItem";
			this.proxySettingsToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.proxySettingsToolStripMenuItem.Text = "Proxy Settings";
			this.proxySettingsToolStripMenuItem.Click += new System.EventHandler(this.proxySettingsToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(281, 6);
			// 
			// switchServertoolStripMenuItem
			// 
			this.switchServertoolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.phoneToolStripMenuItem,
			this.tabletToolStripMenuItem});
			this.switchServertoolStripMenuItem.Name = "switchServertoolStripMenuItem";
			this.switchServertoolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.switchServertoolStripMenuItem.Text = "Switch Mode/Server >>>";
			// 
			// phoneToolStripMenuItem
			// 
			this.phoneToolStripMenuItem.Name = "phoneToolStripMenuItem";
			this.phoneToolStripMenuItem.Size = new System.Drawing.Size(164, 34);
			this.phoneToolStripMenuItem.Text = "Phone";
			// 
			// tabletToolStripMenuItem
			// 
			this.tabletToolStripMenuItem.Name = "tabletToolStripMenuItem";
			this.tabletToolStripMenuItem.Size = new System.Drawing.Size(164, 34);
			this.tabletToolStripMenuItem.Text = "Tablet";
			// 
			// serverSettingsToolStripMenuItem
			// 
			this.serverSettingsToolStripMenuItem.Name = "serverSettingsToolStripMenuItem";
			this.serverSettingsToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.serverSettingsToolStripMenuItem.Text = "Server Settings";
			this.serverSettingsToolStripMenuItem.Click += new System.EventHandler(this.serverSettingsToolStripMenuItem_Click);
			// 
			// servermanagementToolStripMenuItem
			// 
			this.servermanagementToolStripMenuItem.Name = "servermanagementToolStripMenuItem";
			this.servermanagementToolStripMenuItem.Size = new System.Drawing.Size(281, 6);
			// 
			// ServerManamentToolStripMenuItem
			// 
			this.ServerManamentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aAAPermissionToolStripMenuItem,
			this.ffLibraryToolStripMenuItem,
			this.fileManagerToolStripMenuItem,
			this.notifcationLogToolStripMenuItem,
			this.marketScreenToolStripMenuItem,
			this.volumeAtPriceToolStripMenuItem,
			this.pSIMSToolStripMenuItem,
			this.notificationToolStripMenuItem,
			this.silToolStripMenuItem,
			this.datafileToolStripMenuItem});
			this.ServerManamentToolStripMenuItem.Name = "ServerManamentToolStripMenuItem";
			this.ServerManamentToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.ServerManamentToolStripMenuItem.Text = "Server Management";
			// 
			// aAAPermissionToolStripMenuItem
			// 
			this.aAAPermissionToolStripMenuItem.Name = "aAAPermissionToolStripMenuItem";
			this.aAAPermissionToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.aAAPermissionToolStripMenuItem.Text = "AAA Permission";
			this.aAAPermissionToolStripMenuItem.Click += new System.EventHandler(this.aAAPermissionToolStripMenuItem_Click);
			// 
			// ffLibraryToolStripMenuItem
			// 
			this.ffLibraryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.liteFFPermisionToolStripMenuItem,
			this.plusFFPermissionToolStripMenuItem,
			this.proFFPermissionToolStripMenuItem});
			this.ffLibraryToolStripMenuItem.Name = "ffLibraryToolStripMenuItem";
			this.ffLibraryToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.ffLibraryToolStripMenuItem.Text = "Fixed Format Library";
			// 
			// liteFFPermisionToolStripMenuItem
			// 
			this.liteFFPermisionToolStripMenuItem.Name = "liteFFPermisionToolStripMenuItem";
			this.liteFFPermisionToolStripMenuItem.Size = new System.Drawing.Size(146, 34);
			this.liteFFPermisionToolStripMenuItem.Text = "Lite";
			this.liteFFPermisionToolStripMenuItem.Click += new System.EventHandler(this.ffLibraryToolStripMenuItem_Click);
			// 
			// plusFFPermissionToolStripMenuItem
			// 
			this.plusFFPermissionToolStripMenuItem.Name = "plusFFPermissionToolStripMenuItem";
			this.plusFFPermissionToolStripMenuItem.Size = new System.Drawing.Size(146, 34);
			this.plusFFPermissionToolStripMenuItem.Text = "Plus";
			this.plusFFPermissionToolStripMenuItem.Click += new System.EventHandler(this.ffLibraryToolStripMenuItem_Click);
			// 
			// proFFPermissionToolStripMenuItem
			// 
			this.proFFPermissionToolStripMenuItem.Name = "proFFPermissionToolStripMenuItem";
			this.proFFPermissionToolStripMenuItem.Size = new System.Drawing.Size(146, 34);
			this.proFFPermissionToolStripMenuItem.Text = "Pro";
			this.proFFPermissionToolStripMenuItem.Click += new System.EventHandler(this.ffLibraryToolStripMenuItem_Click);
			// 
			// fileManagerToolStripMenuItem
			// 
			this.fileManagerToolStripMenuItem.Name = "fileManagerToolStripMenuItem";
			this.fileManagerToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.fileManagerToolStripMenuItem.Text = "File Manager";
			this.fileManagerToolStripMenuItem.Click += new System.EventHandler(this.fileManagerToolStripMenuItem_Click);
			// 
			// notifcationLogToolStripMenuItem
			// 
			this.notifcationLogToolStripMenuItem.Name = "notifcationLogToolStripMenuItem";
			this.notifcationLogToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.notifcationLogToolStripMenuItem.Text = "Notifcation Management";
			this.notifcationLogToolStripMenuItem.Click += new System.EventHandler(this.notifcationLogToolStripMenuItem_Click);
			// 
			// marketScreenToolStripMenuItem
			// 
			this.marketScreenToolStripMenuItem.Name = "marketScreenToolStripMenuItem";
			this.marketScreenToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.marketScreenToolStripMenuItem.Text = "Market Screen";
			this.marketScreenToolStripMenuItem.Click += new System.EventHandler(this.MarketScreenToolStripMenuItem_Click);
			// 
			// volumeAtPriceToolStripMenuItem
			// 
			this.volumeAtPriceToolStripMenuItem.Name = "volumeAtPriceToolStripMenuItem";
			this.volumeAtPriceToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.volumeAtPriceToolStripMenuItem.Text = "Volume at Price";
			this.volumeAtPriceToolStripMenuItem.Click += new System.EventHandler(this.volumeAtPriceToolStripMenuItem_Click);
			// 
			// pSIMSToolStripMenuItem
			// 
			this.pSIMSToolStripMenuItem.Name = "pSIMSToolStripMenuItem";
			this.pSIMSToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.pSIMSToolStripMenuItem.Text = "PSIMS";
			this.pSIMSToolStripMenuItem.Click += new System.EventHandler(this.pSIMSToolStripMenuItem_Click);
			// 
			// notificationToolStripMenuItem
			// 
			this.notificationToolStripMenuItem.Name = "notificationToolStripMenuItem";
			this.notificationToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.notificationToolStripMenuItem.Text = "Send Notification";
			this.notificationToolStripMenuItem.Click += new System.EventHandler(this.notificationToolStripMenuItem_Click);
			// 
			// silToolStripMenuItem
			// 
			this.silToolStripMenuItem.Name = "silToolStripMenuItem";
			this.silToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.silToolStripMenuItem.Text = "Symbol Info(SIL)";
			this.silToolStripMenuItem.Click += new System.EventHandler(this.silToolStripMenuItem_Click);
			// 
			// datafileToolStripMenuItem
			// 
			this.datafileToolStripMenuItem.Name = "datafileToolStripMenuItem";
			this.datafileToolStripMenuItem.Size = new System.Drawing.Size(312, 34);
			this.datafileToolStripMenuItem.Text = "Web Data";
			this.datafileToolStripMenuItem.Click += new System.EventHandler(this.datafileToolStripMenuItem_Click);
			// 
			// phoneoolStripMenuItem
			// 
			this.phoneoolStripMenuItem.Name = "phoneoolStripMenuItem";
			this.phoneoolStripMenuItem.Size = new System.Drawing.Size(281, 6);
			// 
			// phoneModeToolStripMenuItem
			// 
			this.phoneModeToolStripMenuItem.Enabled = false;
			this.phoneModeToolStripMenuItem.Name = "phoneModeToolStripMenuItem";
			this.phoneModeToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.phoneModeToolStripMenuItem.Text = "Phone mode";
			this.phoneModeToolStripMenuItem.Click += new System.EventHandler(this.phoneModeToolStripMenuItem_Click);
			// 
			// rotateScreenToolStripMenuItem
			// 
			this.rotateScreenToolStripMenuItem.Name = "rotateScreenToolStripMenuItem";
			this.rotateScreenToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.rotateScreenToolStripMenuItem.Text = "Rotate Screen";
			this.rotateScreenToolStripMenuItem.Click += new System.EventHandler(this.rotateScreenToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(281, 6);
			// 
			// SysInfoToolStripMenuItem
			// 
			this.SysInfoToolStripMenuItem.Name = "SysInfoToolStripMenuItem";
			this.SysInfoToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.SysInfoToolStripMenuItem.Text = "System Information";
			this.SysInfoToolStripMenuItem.Click += new System.EventHandler(this.SysInfoToolStripMenuItem_Click);
			// 
			// AutomaticUpdateToolStripMenuItem
			// 
			this.AutomaticUpdateToolStripMenuItem.CheckOnClick = true;
			this.AutomaticUpdateToolStripMenuItem.Name = "AutomaticUpdateToolStripMenuItem";
			this.AutomaticUpdateToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.AutomaticUpdateToolStripMenuItem.Text = "Automatic Updates";
			this.AutomaticUpdateToolStripMenuItem.CheckedChanged += new System.EventHandler(this.AutomaticUpdateToolStripMenuItem_CheckedChanged);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.helpToolStripMenuItem.Text = "Help";
			this.helpToolStripMenuItem.Click += new System.EventHandler(this.HelpToolStripMenuItem_Click);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(281, 6);
			// 
			// exitApplicationToolStripMenuItem
			// 
			this.exitApplicationToolStripMenuItem.Name = "exitApplicationToolStripMenuItem";
			this.exitApplicationToolStripMenuItem.Size = new System.Drawing.Size(284, 32);
			this.exitApplicationToolStripMenuItem.Text = "Exit Application";
			this.exitApplicationToolStripMenuItem.Click += new System.EventHandler(this.exitApplicationToolStripMenuItem_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 3000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ClientSize = new System.Drawing.Size(1512, 912);
			this.ContextMenuStrip = this.contextMenuStrip1;
			this.DoubleBuffered = true;
			this.ForeColor = System.Drawing.Color.Black;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MinimumSize = new System.Drawing.Size(1525, 798);
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Aspen Desktop";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.Form1_Activated);
			this.Deactivate += new System.EventHandler(this.Form1_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.LocationChanged += new System.EventHandler(this.Form1_LocationChanged);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			
		}
		private void checkconnectionStateForRetry(BaseAspenMessage data) {
            int nService = 0;
            if (_cs.Server == null) { //only processes retry login method for now when _cs.Server is null.
            	login(data, ref nService);
            	_isFirstLogin = true;
            }
            else if(!_cs.Server.ServerSocket._isRetryLogging){
            	_isConnected = false;
            	_cs.Server.ServerSocket._isRetryLogging = true;
            	retryLogin(data);
            }
		}
		public bool checkSessionTimeOut() {
			if(_timeSinceBackground == DateTime.MinValue) return false;
			bool checkHomeURL = true;
			// Invoke runs the URL check on the UI thread and blocks until it finishes. If the
			// login page is showing, the background time is cleared and no timeout is reported.
			this.Invoke(new MethodInvoker(
				delegate() {
					if(_currentURL.ToLower().IndexOf("login.aspx") > -1){
						_timeSinceBackground = DateTime.MinValue;
						checkHomeURL = false;
					}
				}
			));
			if(!checkHomeURL) return checkHomeURL;
			if(DateTime.Now.ToUniversalTime().Subtract(_timeSinceBackground).TotalMinutes > SESSION_TIME_OUT_LIMIT)
			{
				LogForApp("Sessiontimeout true");
				return true;
			}
			else {
				LogForApp("Sessiontimeout false");
				return false;
			}
		}
		private void retryLogin(BaseAspenMessage data) {
            if (_isConnected) return;
            _nMaxCountTimeFailedToGetWebReqQueue = 46;
            DateTime startTimeRetry = DateTime.Now.ToUniversalTime();
            // Retries for up to 90 seconds, waiting a random 3000 to 4999 ms between attempts. A
            // successful login clears the registered quote symbols, and nService == -2 stops the
            // loop early.
            while (DateTime.Now.ToUniversalTime().Subtract(startTimeRetry).TotalSeconds < 90) {
            	LogForApp("Is RetryLogining");
                _checkInterNetFirstTimeForRetry = false;
                int nService = 0;
               	if(login(data, ref nService))
               	{
               		_cs.Server.ClearAllRegisterSymbol(new ClearAllRegisterQuoteSymbol());
               		return;
               	}
                if (nService == -2) return;
                int nSec = random.Next(3000, 5000);
                Thread.Sleep(nSec);
            };
        }
		public void RedirectToLoginPage(string Title, string Message, int Retrycount) {
		}
		public bool checkConnectionType(string type) {
			return true;
		}
		
		private string setWSAServer(string wsaURL) {
			try {
				string[] addr = wsaURL.Split(',');
				List<string> ipaddr = new List<string>();
				IPAddress address = null;
				Random rand = new Random();
				
				for (var i = 0; i < addr.Length; i++) {
					string[] ar = addr[i].Split(':');
					if (addr[i].ToLower().StartsWith("ws")) {
						ipaddr.Add(addr[i]);
					}
					else if(IPAddress.TryParse(ar[0],out address))
					{
						ipaddr.Add(addr[i]);
					}
					else
					{
						IPAddress[] adl = Dns.GetHostAddresses(ar[0]);
						for (var j = 0; j < adl.Length; j++) {
							ipaddr.Add(adl[j].ToString() + ":" + ar[1]);
						}
					}
				}
				
				// Rotates the list from a random start: for [a, b, c] with rn = 1 the result is
				// "b,c,a". An empty list gives "". A host name with no port throws, and the method
				// then returns null.
				int rn = rand.Next(ipaddr.Count);
				string ret = "";
				for (var i = 1; i <= ipaddr.Count; i++) {
					if (i < ipaddr.Count)
						ret += ipaddr[rn] + ",";
					else
						ret += ipaddr[rn];
					
					if (++rn >= ipaddr.Count) rn = 0;
				}
				return ret;
			} catch (Exception e) {
				LogForWsa("ERROR", "SetIP Error From Error : " + e.ToString());
				return null;
			}
		}
	}
}

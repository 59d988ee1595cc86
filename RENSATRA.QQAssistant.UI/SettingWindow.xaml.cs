/*
 * Binds the settings window to itself and exposes the options as properties that read and write
 * the in-memory config of each service, raising PropertyChanged only when a value actually
 * changes. Auto-run is different: it lives in the HKLM Run key, is written at once and is read
 * again on every get. Service configs are saved together when the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using RENSATRA.QQAssistant.Core;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.UI
{
    public partial class SettingWindow : Window, INotifyPropertyChanged
    {
        public SettingWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void SoundPathViewButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "声音文件(*.wav)|*.wav";
            ofd.Multiselect = false;
            ofd.Title = "选择一个声音文件";

            // ShowDialog returns a nullable bool that is false on cancel, leaving the path
            // unchanged.
            if (ofd.ShowDialog().Value)
            {
                SoundPath = ofd.FileName;
            }
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Plays the sound ShareService has loaded, which the SoundPath setter reloads on each
            // change.
            ShareService.PlaySound();
        }

        private void PlaySoundDefButton_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the SoundPath setter, so the sound is reloaded from the empty path.
            SoundPath = "";
        }

        private void CancelSavePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // Both notifications are raised by hand: IsSavePassword has no setter and IsAutoLogin
            // depends on it.
            UserService.Config.Password = "";
            UserService.Config.SavePassword = false;
            UserService.Config.AutoLogin = false;
            OnPropertyChanged(nameof(IsSavePassword));
            OnPropertyChanged(nameof(IsAutoLogin));
        }

        public bool IsAutoRun
        {
            get
            {
                string value = ConfigRegistry.GetRegistryValue<string>(ConfigRegistry.RegistryRootKeyNameEnum.LOCAL_MACHINE, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "QQAssistant", "");
                // Enabled only when the Run value equals the quoted exe path plus AUTORUN,
                // ignoring case; a value pointing at another install path reads as false.
                return !string.IsNullOrEmpty(value) && ("\"" + PathService.ExeFile + "\" AUTORUN").Equals(value, StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                if (value)
                {
                    MsgBox.Show(MsgBoxType.OK, this, "“设置开机自动启动”操作可能会被杀毒软件拦截，请您在杀毒软件弹窗中点击“允许操作”。");
                    ConfigRegistry.SetRegistryValue(ConfigRegistry.RegistryRootKeyNameEnum.LOCAL_MACHINE, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "QQAssistant", "\"" + PathService.ExeFile + "\" AUTORUN");
                }
                else
                {
                    ConfigRegistry.DelRegistryValue(ConfigRegistry.RegistryRootKeyNameEnum.LOCAL_MACHINE, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "QQAssistant");
                }
                // Bindings then re-read the registry through the getter, so they show the value
                // actually stored.
                OnPropertyChanged(nameof(IsAutoRun));
            }
        }

        public bool IsPlaySound
        {
            get { return ShareService.Config.PlaySound; }
            set { if (value != ShareService.Config.PlaySound) { ShareService.Config.PlaySound = value; OnPropertyChanged(nameof(IsPlaySound)); } }
        }

        public string SoundPath
        {
            get { return ShareService.Config.SoundPath; }
            // Case-insensitive compare: changing only letter case neither stores nor reloads; a
            // null value throws, as Equals is called on it.
            set { if (!value.Equals(ShareService.Config.SoundPath, StringComparison.OrdinalIgnoreCase)) { ShareService.Config.SoundPath = value; ShareService.LoadSound(); OnPropertyChanged(nameof(SoundPath)); } }
        }

        public bool IsAutoLogin
        {
            // Reads as off whenever no password is saved, and the setter ignores changes then, so
            // auto-login cannot be turned on without one.
            get { return UserService.Config.AutoLogin && this.IsSavePassword; }
            set { if (this.IsSavePassword && value != UserService.Config.AutoLogin) { UserService.Config.AutoLogin = value; OnPropertyChanged(nameof(IsAutoLogin)); } }
        }

        public bool IsSavePassword
        {
            // A set flag with a blank or whitespace-only password still counts as not saved.
            get { return UserService.Config.SavePassword && !string.IsNullOrWhiteSpace(UserService.Config.Password); }
        }

        public bool IsEnableFastMenu
        {
            get { return FastMenuService.Config.EnabelFastMenu; }
            set { if (value != FastMenuService.Config.EnabelFastMenu) { FastMenuService.Config.EnabelFastMenu = value; OnPropertyChanged(nameof(IsEnableFastMenu)); } }
        }

        public bool FastMenuIsSend
        {
            get { return FastMenuService.Config.FastMenuIsSend; }
            set { if (value != FastMenuService.Config.FastMenuIsSend) { FastMenuService.Config.FastMenuIsSend = value; OnPropertyChanged(nameof(FastMenuIsSend)); } }
        }

        public DirectionEnum MountLocation
        {
            get { return BindingService.Config.MountDirection; }
            set { if (value != BindingService.Config.MountDirection) { BindingService.Config.MountDirection = value; OnPropertyChanged(nameof(MountLocation)); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Service configs changed in this window are persisted only at this point.
            AppInfo.SaveAllServiceConfig();
        }
    }
}

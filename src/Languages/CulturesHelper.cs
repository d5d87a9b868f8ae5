/*
 * Finds which language XML resources are bundled with the application, picks one at startup, and
 * loads it into a shared XmlDataProvider that UI text binds to. The discovery flag, the list of
 * found languages and the provider are static, so all instances share them. Only constructions
 * made while no language has yet been found run the scan and the startup selection. Selecting a
 * language, through the SelectedLanguage setter or the static ChangeLanguage, loads the matching
 * document, stores its name in the user settings and refreshes the provider.
 */
namespace Norremex.Languages
{
    using Norremex;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using System.Xml;

    public class CulturesHelper : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler PropertyChangedEvent;
        /// <summary>
        /// Becomes true once any language resource is found. While it stays false, each new
        /// instance scans again.
        /// </summary>
        private static bool _isFoundInstalledLanguage;
        private static string _resourcePrefix;
        private static string _languageFolder;
        private static XmlDataProvider _xmlDataProvider;
        private LanguageInfo selectedLanguage;
        private static System.Collections.Generic.List<LanguageInfo> _supportedLanguages;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler seen;
                PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                do
                {
                    seen = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(seen, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, newHandler, seen);
                }
                while (handler != seen);
            }
            remove
            {
                PropertyChangedEventHandler seen;
                PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                do
                {
                    seen = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(seen, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, newHandler, seen);
                }
                while (handler != seen);
            }
        }

        /// <summary>
        /// Resource names are built as Languages\Lang.&lt;name&gt;.xml, for example
        /// Languages\Lang.en-US.xml.
        /// </summary>
        static CulturesHelper()
        {
            _isFoundInstalledLanguage = false;
            _resourcePrefix = "Lang";
            _languageFolder = "Languages";
            _supportedLanguages = new System.Collections.Generic.List<LanguageInfo>();
        }

        public CulturesHelper()
        {
            // Once a language has been found, later instances skip all of this, including the
            // language choice, so their SelectedLanguage stays null.
            if (!_isFoundInstalledLanguage)
            {
                foreach (string name in LanguageInfo.SuportLanguages.Keys)
                {
                    try
                    {
                        string uriString = string.Format("{0}\\{1}.{2}.xml", _languageFolder, _resourcePrefix, name);
                        // Opening and at once disposing the stream only tests whether the resource
                        // exists. A missing resource surfaces as IOException, which is logged and
                        // that name skipped; any other exception escapes the constructor.
                        Application.GetResourceStream(new Uri(uriString, UriKind.Relative)).Stream.Dispose();
                        Log.ToConsole(LogMsgType.Normal, "找到 " + name);
                        _supportedLanguages.Add(LanguageInfo.GetLanguageInfo(name));
                        _isFoundInstalledLanguage = true;
                    }
                    catch (IOException)
                    {
                        Log.ToConsole(LogMsgType.Error, "找不到 " + name);
                    }
                }
                // Order of choice: the saved setting first, then the current culture's name when
                // nothing is saved, then en-US when the result is unknown or not installed. If
                // en-US is not installed either, no language is selected.
                if (_supportedLanguages.Count > 0)
                {
                    string c = Norremex.GA58.Updater.Properties.Settings.Default.DefaultLanguage;
                    Log.ToConsole(LogMsgType.Normal, "紀錄語系:" + c);
                    if ((c == null) || c.Equals(""))
                    {
                        c = CultureInfo.CurrentCulture.Name;
                        Log.ToConsole(LogMsgType.Normal, "系統語系:" + c);
                    }
                    LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(c);
                    if ((languageInfo == null) || !_supportedLanguages.Contains(languageInfo))
                    {
                        languageInfo = LanguageInfo.GetLanguageInfo("en-US");
                        Log.ToConsole(LogMsgType.Normal, "找不到紀錄/語系檔案，改用語系:" + languageInfo.Name);
                    }
                    if (_supportedLanguages.Contains(languageInfo))
                    {
                        // The setter loads the document through ChangeLanguage, which saves the
                        // name only when loading succeeds. The lines below save it whatever that
                        // outcome was.
                        this.SelectedLanguage = languageInfo;
                        Norremex.GA58.Updater.Properties.Settings.Default.DefaultLanguage = this.SelectedLanguage.Name;
                        Norremex.GA58.Updater.Properties.Settings.Default.Save();
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is typed object and cast, so a non-null argument of another type throws
        /// InvalidCastException. Null, or a language not in the discovered list, is ignored without
        /// a log entry.
        /// </summary>
        public static void ChangeLanguage(object obj)
        {
            LanguageInfo info = (LanguageInfo)obj;
            if ((info != null) && _supportedLanguages.Contains(info))
            {
                string uriString = string.Format("{0}\\{1}.{2}.xml", _languageFolder, _resourcePrefix, info.Name);
                try
                {
                    // The stream is disposed once the XML is parsed. Load or parse failures are
                    // caught below and logged, leaving the current document and the saved setting
                    // unchanged.
                    Stream stream = Application.GetResourceStream(new Uri(uriString, UriKind.Relative)).Stream;
                    Log.ToConsole(LogMsgType.Outgoing, "載入語系 : " + info);
                    XmlDocument document = new XmlDocument();
                    using (stream) document.Load(stream);
                    LanguageProvider.Document = document;
                    Norremex.GA58.Updater.Properties.Settings.Default.DefaultLanguage = info.Name;
                    Norremex.GA58.Updater.Properties.Settings.Default.Save();
                    LanguageProvider.Refresh();
                }
                catch (Exception exception)
                {
                    Log.ToConsole(LogMsgType.Error, "載入失敗 : " + exception.Message);
                }
            }
        }

        public static XmlDataProvider LanguageProvider
        {
            get
            {
                // Looked up lazily by resource key and then cached. Application.Current must
                // exist, and FindResource throws if the key is missing.
                if (_xmlDataProvider == null)
                {
                    _xmlDataProvider = (XmlDataProvider)Application.Current.FindResource("xmlLanguageProvider");
                }
                return _xmlDataProvider;
            }
        }

        public LanguageInfo SelectedLanguage
        {
            get
            {
                return this.selectedLanguage;
            }
            set
            {
                // The field is set before loading, so it changes even when loading fails.
                // Listeners are notified after the load attempt.
                this.selectedLanguage = value;
                ChangeLanguage(this.selectedLanguage);
                if (this.PropertyChangedEvent != null)
                {
                    this.PropertyChangedEvent(this, new PropertyChangedEventArgs("SelectedLanguage"));
                }
            }
        }

        /// <summary>
        /// Returns the live shared list, not a copy.
        /// </summary>
        public static System.Collections.Generic.List<LanguageInfo> SupportedLanguages
        {
            get
            {
                return _supportedLanguages;
            }
        }
    }
}

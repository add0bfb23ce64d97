/*
 * Main window state and plumbing. Init creates empty collections and loads three XML settings
 * files from the working directory. It then runs the licence check, fills the three combo boxes
 * and empties the exchange files in the configured folder. The four order pages are kept as fields
 * and swapped into contentControl1 by the order-type combo. Transactions go out by appending lines
 * to the .tri file through Write, and the closing handler truncates that file again together with
 * .tro and .trr. Settings round-trip through XmlSerializer, and the static Instance lets other
 * windows reach this object's fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MultiOrder
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Подключение Quik

        #region Dll

        /// <summary>
        /// Gives the id of the process that owns a window handle. GetProcessPath uses it to turn a
        /// window back into an executable path.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out uint processId);

        #endregion

        #region Поиск Quik

        /// <summary>
        /// Поиск запущенных экземпляров Quik
        /// </summary>
        /// <returns>информация о запущенных экземплярах Quik</returns>
        static private IntPtr[] FindQuikWindow()
        {
            // Collects every process named "info". A process with no main window contributes
            // IntPtr.Zero here.
            Process[] procs = Process.GetProcessesByName("info");
            IntPtr[] hwnd = new IntPtr[procs.Length];
            for (int i = 0; i < procs.Length; i++)
                hwnd[i] = procs[i].MainWindowHandle;
            return hwnd;
        }
        /// <summary>
        /// Путь к исполняемому файлу
        /// </summary>
        /// <param name="hwnd">Идентификатор окна</param>
        /// <returns>Путь к программе информации</returns>
        static private string GetProcessPath(IntPtr hwnd)
        {
            uint pid = 0;
            GetWindowThreadProcessId(hwnd, out pid);
            // A process with no main window gives no pid, and so no path.
            if (pid == 0)
                return "";
            Process proc = Process.GetProcessById((int)pid);
            return proc.MainModule.FileName;
        }
        /// <summary>
        /// Проверка запуска Quik
        /// </summary>
        /// <returns>true - запущен, false - не запущен</returns>
        public bool IsQuikStarted()
        {
            // Returns true only when a running info process's executable path equals QuikPath plus
            // "\info.exe" as an exact, case-sensitive string. Example: QuikPath "C:\T" needs
            // "C:\T\info.exe"; a trailing backslash in QuikPath or a different letter case gives
            // false.
            IntPtr[] hwnds = FindQuikWindow();
            if (hwnds.Length == 0)
                return false;
            else
                foreach (IntPtr hwnd in hwnds)
                    if (GetProcessPath(hwnd)==_MainSettings.QuikPath + "\\info.exe")
                        return true;
            return false;
        }
        #endregion

        #endregion

        /// <summary>
        /// Set by Init from CheckLic and true when either licence source matched. It is read by
        /// CheckQiuk and by the About dialog.
        /// </summary>
        public bool IsTorvetraQuik = false;

        /// <summary>
        /// Номер последней транзакции
        /// </summary>
        public int transId = 0;

        /// <summary>
        /// текущий путь к директории приложения
        /// </summary>
        public string CurrentDir = Directory.GetCurrentDirectory() + "\\";

        /// <summary>
        /// Created empty in Init and replaced if MainSettings.xml loads. A null QuikPath makes Init
        /// and OnClosing skip the exchange files.
        /// </summary>
        public MainSettings _MainSettings;

        /// <summary>
        /// Loaded from SecList.xml. Entries with a null SecCode are left out of comboBox2.
        /// </summary>
        public Collection<Security> SecList;

        public Collection<Client> ClientList;

        /// <summary>
        /// Окружение для инстанцирования страниц инструментов
        /// </summary>
        public static MainWindow Instance { get; set; }

        /// <summary>
        /// Pre-increments, so the first call in a run returns "1" and the next "2". The counter
        /// starts from zero on every launch and is not stored.
        /// </summary>
        public string GetTransId()
        {
            transId++;
            return transId.ToString();
        }

        /// <summary>
        /// The four order pages live as long as the window, so switching order type in comboBox1
        /// keeps what was entered on each page.
        /// </summary>
        SimpleOrder _SimpleOrder = new SimpleOrder();
        StopLimitOrder _StopLimitOrder = new StopLimitOrder();
        TakeProfitOrder _TakeProfitOrder = new TakeProfitOrder();
        TakeProfitStopLimitOrder _TakeProfitStopLimitOrder = new TakeProfitStopLimitOrder();

        public string LicUser = "";

        /// <summary>
        /// A value passes through unchanged only when the licence flag is set; otherwise it becomes
        /// "1". For example, CheckQiuk("25") returns "1" on an unlicensed run.
        /// </summary>
        public string CheckQiuk(string param)
        {
            if (!IsTorvetraQuik)
            {
                 param = "1";
            }
            return param;
        }

        /// <summary>
        /// Empties the three exchange files on shutdown, matching the truncation Init does at
        /// start.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_MainSettings.QuikPath != null)
            {
                Write(_MainSettings.QuikPath + "\\multiorder.tri", "", false);
                Write(_MainSettings.QuikPath + "\\multiorder.tro", "", false);
                Write(_MainSettings.QuikPath + "\\multiorder.trr", "", false);
            }
        }

        #region Отсылка транзакций

        /// <summary>
        /// Асинхронные транзакции
        /// </summary>
        public void SendAsyncTransaction(string transaction)
        {
             // Appends one line per transaction to the .tri file in QuikPath. If Write reports
             // failure, the user sees the transaction text.
             if (!Write(_MainSettings.QuikPath + "\\multiorder.tri", transaction + "\n", true))
                 MessageBox.Show("Транзакция не записана:\n" + transaction);
        }

        #endregion

        #region Система

        /// <summary>
        /// type is StreamWriter's append flag: true adds to the end, and false truncates. So
        /// Write(path, "", false) leaves an empty file, creating it if absent. Text is written as
        /// windows-1251, and any exception becomes a false result.
        /// </summary>
        public static bool Write(string fileName, string str, bool type)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName, type, Encoding.GetEncoding("windows-1251"));
                sw.Write(str);
                sw.Close();
                sw.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Encrypt and InternalDecrypt must derive the key the same way (the first 16 bytes from
        /// PasswordDeriveBytes with no salt) and pass the same new byte[16] IV. Otherwise text made
        /// by one cannot be read by the other.
        /// </summary>
        static byte[] Encrypt(byte[] data, string password)
        {
            SymmetricAlgorithm symm = Rijndael.Create();
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, null);
            ICryptoTransform transform = symm.CreateEncryptor(pdb.GetBytes(16), new byte[16]);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }

        /// <summary>
        /// String form: UTF-8 bytes in, Base64 text out. This is the form in which each .lic line
        /// is read back.
        /// </summary>
        static string Encrypt(string data, string password)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), password));
        }

        static byte[] Decrypt(byte[] data, string password)
        {
            BinaryReader br = new BinaryReader(InternalDecrypt(data, password));
            return br.ReadBytes((int)br.BaseStream.Length);
        }

        static string Decrypt(string data, string password)
        {
            // Converts a Base64 line into a decrypting stream and reads it to the end as text. Bad
            // Base64 or a wrong password throws, and CheckLic catches it.
            CryptoStream cs = InternalDecrypt(Convert.FromBase64String(data), password);
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// Returns an unread stream; decryption happens only as the caller reads from it.
        /// </summary>
        static CryptoStream InternalDecrypt(byte[] data, string password)
        {
            SymmetricAlgorithm symm = Rijndael.Create();
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, null);
            ICryptoTransform transform = symm.CreateDecryptor(pdb.GetBytes(16), new byte[16]);
            MemoryStream ms = new MemoryStream(data);
            return new CryptoStream(ms, transform, CryptoStreamMode.Read);
        } 

        #endregion

        /// <summary>
        /// Two independent sources can grant the licence. The first is a line containing the key
        /// text in garvofen.txk in QuikPath. The second is a line of garvofen.lic in the working
        /// directory whose decrypted text has the key as its second ':' field. Each file is read in
        /// its own try, so a missing or unreadable file just leaves flag as it was.
        /// </summary>
        private bool CheckLic()
        {
            bool flag = false;

            try
            {
                StreamReader sr_qpath = new StreamReader(_MainSettings.QuikPath + "\\garvofen.txk", Encoding.GetEncoding("windows-1251"));
                string line_qpath = sr_qpath.ReadLine();
                while (line_qpath != null)
                {
                    if (line_qpath.IndexOf("LICENSE_KEY_PLACEHOLDER") != -1)
                    {
                        flag = true;
                        break;
                    }

                    line_qpath = sr_qpath.ReadLine();
                }

                sr_qpath.Dispose();
            }
            catch { }

            try
            {
                StreamReader sr = new StreamReader("garvofen.lic", Encoding.GetEncoding("windows-1251"));
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Отображать надпись 
                    if (Decrypt(line, "LICENSE_PASSWORD_PLACEHOLDER").Split(':')[1] == "LICENSE_KEY_PLACEHOLDER")
                    {
                        flag = true;
                        this.Title = Title + " [" + Decrypt(line, "LICENSE_PASSWORD_PLACEHOLDER").Split(':')[2] + "]";
                        LicUser = Decrypt(line, "LICENSE_PASSWORD_PLACEHOLDER").Split(':')[2];
                        break;
                    }

                    line = sr.ReadLine();
                }

                sr.Dispose();
            }
            catch { }

            return flag;
        }

        /// <summary>
        /// Order matters. The three objects must exist before ReadSettings, because it builds each
        /// serializer from their GetType(). CheckLic must come after ReadSettings, because it reads
        /// QuikPath.
        /// </summary>
        public void Init()
        {
            SecList = new Collection<Security>();

            ClientList = new Collection<Client>();

            _MainSettings = new MainSettings();
                        
            ReadSettings();

            IsTorvetraQuik = CheckLic();

            comboBox1.Items.Clear();
            comboBox2.Items.Clear();
            comboBox3.Items.Clear();

            // The order of these four entries must match the case numbers in
            // comboBox1_SelectionChanged.
            comboBox1.Items.Add("Обычные");
            comboBox1.Items.Add("Стоп-лимит");
            comboBox1.Items.Add("Тэйк-профит");
            comboBox1.Items.Add("Тэйк-профит и стоп-лимит");

            comboBox1.SelectedIndex = 0;

            contentControl1.Content = _SimpleOrder;

            // Starts each run with empty exchange files, so nothing left from an earlier run stays
            // in them.
            if (_MainSettings.QuikPath != null)
            {
                Write(_MainSettings.QuikPath + "\\multiorder.tri", "",false);
                Write(_MainSettings.QuikPath + "\\multiorder.tro", "", false);
                Write(_MainSettings.QuikPath + "\\multiorder.trr", "", false);
            }

            if (SecList.Count > 0)
            {
                foreach (Security s in this.SecList)
                    if (s.SecCode != null)
                    {
                        // Each entry reads as "name [code@class]", e.g. "N [C@K]".
                        comboBox2.Items.Add(s.SecName + " [" + s.SecCode + "@" + s.SecClass + "]");
                    }
            }

            comboBox2.SelectedIndex = 0;

            if (ClientList.Count > 0)
            {
                foreach (Client s in this.ClientList)
                    if (s != null)
                    {
                        // Only the client code _Client is listed; _Firm is not used here.
                        comboBox3.Items.Add(s._Client);
                    }
            }

            comboBox3.SelectedIndex = 0;


        }

        #region Работа с настройками

        /// <summary>
        /// MainSettings, Security and Client keep public parameterless constructors and public
        /// get/set properties, which XmlSerializer needs to rebuild them from the XML files.
        /// </summary>
        public class MainSettings
        {
            public string QuikPath { get; set; }
            public MainSettings()
            {
            }
        }
        
        public class Security
        {
            public string SecCode { get; set; }
            public string SecClass { get; set; }
            public string SecName { get; set; }
            public string FullName { get; set; }
            public Security()
            {
            }
        }

        public class Client
        {
            public string _Client { get; set; }           
            public string _Firm { get; set; }
            public Client()
            {
            }
        }

        /// <summary>
        /// A missing file keeps the default built in Init: empty lists, or a MainSettings whose
        /// QuikPath is null.
        /// </summary>
        public void ReadSettings()
        {
            // Each file is read on its own, so that a missing or broken one leaves the others
            // loaded.
            try
            {
                XmlSerializer serializer = new XmlSerializer(this._MainSettings.GetType());
                using (TextReader reader = new StreamReader(this.CurrentDir + "MainSettings.xml"))
                    this._MainSettings = (MainSettings)serializer.Deserialize(reader);
            }
            catch { }
            try
            {
                XmlSerializer serializer = new XmlSerializer(this.SecList.GetType());
                using (TextReader reader = new StreamReader(this.CurrentDir + "SecList.xml"))
                    this.SecList = (Collection<Security>)serializer.Deserialize(reader);
            }
            catch { }
            try
            {
                XmlSerializer serializer = new XmlSerializer(this.ClientList.GetType());
                using (TextReader reader = new StreamReader(this.CurrentDir + "ClientList.xml"))
                    this.ClientList = (Collection<Client>)serializer.Deserialize(reader);
            }
            catch { }

        }

        /// <summary>
        /// One try covers all three files, so a failure on an earlier file stops the later ones,
        /// and the message shows the exception text. Files go to CurrentDir, the same place
        /// ReadSettings reads them from.
        /// </summary>
        public void SaveSettings()
        {
            try
            {


                XmlSerializer serializer = new XmlSerializer(this._MainSettings.GetType());
                TextWriter writer = new StreamWriter(this.CurrentDir + "MainSettings.xml");
                serializer.Serialize(writer, _MainSettings);
                writer.Close();

                serializer = new XmlSerializer(this.SecList.GetType());
                writer = new StreamWriter(this.CurrentDir + "SecList.xml");
                serializer.Serialize(writer, this.SecList);
                writer.Close();


                serializer = new XmlSerializer(this.ClientList.GetType());
                writer = new StreamWriter(this.CurrentDir + "ClientList.xml");
                serializer.Serialize(writer, this.ClientList);
                writer.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Настройки не сохранены: " + ex.Message);
            }
        }

        #endregion

        

        #region Обработка клика мыши

        /// <summary>
        /// Indexes 0–3 map to the pages in the order they were added in Init. Any other index, such
        /// as -1 when nothing is selected, leaves the current page shown.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (comboBox1.SelectedIndex)
            {
                case 0:
                    contentControl1.Content = _SimpleOrder;
                    break;
                case 1:
                    contentControl1.Content = _StopLimitOrder;
                    break;
                case 2:
                    contentControl1.Content = _TakeProfitOrder;
                    break;
                case 3:
                    contentControl1.Content = _TakeProfitStopLimitOrder;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Halves the opacity while the pointer is over the icon and restores it on leave, as hover
        /// feedback for the two image buttons.
        /// </summary>
        private void image4_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            image4.Opacity = 0.5;
        }

        private void image4_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            image4.Opacity = 1;
        }

        private void image5_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            image5.Opacity = 0.5;
        }

        private void image5_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            image5.Opacity = 1;
        }

        private void image4_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // ShowDialog blocks this window until the settings window closes.
            Settings window2 = new Settings();
            window2.ShowDialog();
        }

        private void image5_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
            // Opens the About dialog modally; it reads the licence state through Instance.
            About window2 = new About();
            window2.ShowDialog();
            
        }
    

        #endregion
    }

    
}

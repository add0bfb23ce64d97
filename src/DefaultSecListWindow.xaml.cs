/*
 * Lets the user pick a security from a preset list and puts it into MainWindow's security list,
 * which the Settings grid shows. The constructor reads the list from a semicolon-separated text
 * file and binds it to listView1. button1_Click then either replaces the row selected in
 * Settings.Instance.secGrid or appends the security to the end. It needs MainWindow.Instance and
 * Settings.Instance to be set, so it is opened from the Settings window.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using MultiOrder;

namespace MultiOrder
{
    /// <summary>
    /// Логика взаимодействия для DefaultSecListWindow.xaml
    /// </summary>
    public partial class DefaultSecListWindow : Window
    {
        public Collection<MainWindow.Security> SecList;

        public DefaultSecListWindow()
        {
            InitializeComponent();
            SecList = new Collection<MainWindow.Security>();
            // Any failure, such as a missing file or a line with fewer than three fields, is
            // swallowed; the list then stays empty or holds only the rows read before the failure,
            // and the file is closed in either case.
            System.IO.StreamReader myFile = null;
            try
            {
                // Each line is name;code;class in windows-1251, so a line "AAA;BBB;CCC" gives
                // FullName "AAA [BBB@CCC]". CurrentDir is joined to the file name with no
                // separator between them.
                myFile = new System.IO.StreamReader(MainWindow.Instance.CurrentDir + "defaultsecurities.txt", System.Text.Encoding.GetEncoding("windows-1251"));
                string Line = myFile.ReadLine();
                while (Line != null)
                {
                    SecList.Add(new MainWindow.Security()
                    {
                        SecName = Line.Split(';')[0],
                        SecCode = Line.Split(';')[1],
                        SecClass = Line.Split(';')[2],
                        FullName = Line.Split(';')[0] + " [" + Line.Split(';')[1] + "@" + Line.Split(';')[2] + "]"
                    });
                    Line = myFile.ReadLine();
                }
                listView1.ItemsSource = SecList;
            }
            catch { }
            finally
            {
                if (myFile != null)
                    myFile.Dispose();
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (listView1.SelectedIndex != -1)
            {
                MainWindow.Security SecToAdd = listView1.SelectedItem as MainWindow.Security;
                // With a grid row selected, that row is replaced. With Count 3 and index 1, item 1
                // is removed and the new one is inserted at 1. With index 3, nothing is removed
                // and the insert lands at the end.
                if (Settings.Instance.secGrid.SelectedIndex != -1)
                {
                    if (MainWindow.Instance.SecList.Count > Settings.Instance.secGrid.SelectedIndex)
                    {
                        MainWindow.Instance.SecList.RemoveAt(Settings.Instance.secGrid.SelectedIndex);
                    }
                    MainWindow.Instance.SecList.Insert(Settings.Instance.secGrid.SelectedIndex, SecToAdd);
                    // Setting ItemsSource to null before giving it the same list again makes the
                    // grid rebuild its rows.
                    Settings.Instance.secGrid.ItemsSource = null;
                    Settings.Instance.secGrid.ItemsSource = MainWindow.Instance.SecList;
                }
                else
                {
                    MainWindow.Instance.SecList.Add(SecToAdd);
                    Settings.Instance.secGrid.ItemsSource = null;
                    Settings.Instance.secGrid.ItemsSource = MainWindow.Instance.SecList;
                }
                this.Close();
            }
            else
            {
                MessageBox.Show(this, "Не выбран инструмент");
            }
        }
    }
}

/*
 * Edits the QUIK folder and shows MainWindow's security and client lists, which the grids bind to
 * directly. The constructor stores itself in Instance so that DefaultSecListWindow can reach
 * secGrid. It also reads MainWindow.Instance, which must already exist.
 */
using System.Windows;
using MultiOrder;
using System.IO;

namespace MultiOrder
{
    /// <summary>
    /// Логика взаимодействия для Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        /// <summary>
        /// Holds the most recently constructed window and keeps it after that window closes.
        /// </summary>
        public static Settings Instance { get; set; }

        public Settings()
        {
            InitializeComponent();
            Instance = this;
            textBox1.Text = MainWindow.Instance._MainSettings.QuikPath;
            secGrid.ItemsSource = MainWindow.Instance.SecList;
            clientGrid.ItemsSource = MainWindow.Instance.ClientList;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // An empty box leaves the dialog at its default folder.
            if (textBox1.Text != "")
            {
                folderDialog.SelectedPath = textBox1.Text;
            }
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBox1.Text = folderDialog.SelectedPath;
                // A folder without info.exe gets a warning but is still kept in the box.
                if (!File.Exists(folderDialog.SelectedPath + "\\info.exe"))
                {
                    MessageBox.Show(this, "Quik не найден!");
                }
            }
        }

        private void SetDefaultItem(object sender, RoutedEventArgs e)
        {
            DefaultSecListWindow seclist = new DefaultSecListWindow();
            seclist.ShowDialog();
        }

        /// <summary>
        /// OK and Применить both copy the path text into the settings, save and re-initialise;
        /// OK also closes the window.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance._MainSettings.QuikPath = textBox1.Text;
            // The path is saved before Init runs, so the stored settings change even if Init then
            // fails.
            MainWindow.Instance.SaveSettings();
            MainWindow.Instance.Init();
            this.Close();
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance._MainSettings.QuikPath = textBox1.Text;
            MainWindow.Instance.SaveSettings();
            MainWindow.Instance.Init();
        }
    }
}

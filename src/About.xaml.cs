/*
 * Shows the program's version and licence line in a modal dialog, and opens the help file. The
 * licence text is read through MainWindow.Instance, so this window must be built only after the
 * main window's constructor has set that property.
 */
namespace MultiOrder {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    
    
    public partial class About : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// About
        /// </summary>
        public About() 
        {
            this.InitializeComponent();
            this.textBlock1.Text = "Версия " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            // LicUser is filled only when a .lic line matched, so it wins. Otherwise the flag can
            // have come only from the .txk check. With neither, the public text is shown.
            if (MainWindow.Instance.LicUser != "")
            {
                this.textBlock3.Text = "Лицензия: " + MainWindow.Instance.LicUser;
            } 
            else if (MainWindow.Instance.IsTorvetraQuik)
                {
                    this.textBlock3.Text = "Лицензия: ЗАО ИК \"Zalravio\"";
                }
                else this.textBlock3.Text = "Лицензия: Публичная ограниченная";
  
        }

        private void button2_Click(object sender, System.Windows.RoutedEventArgs e){
            try{
                Process.Start(Directory.GetCurrentDirectory() + "\\help.chm");
            }
            catch { MessageBox.Show(this, "Файл справки отсутствует"); }
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e){
            this.Close();
        }
    }
}

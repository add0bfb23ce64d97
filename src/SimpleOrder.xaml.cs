using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MultiOrder
{
    /// <summary>
    /// Логика взаимодействия для SimpleOrder.xaml
    /// </summary>
    public partial class SimpleOrder : UserControl
    {
        /// <summary>
        /// Операция B - покупка, S - продажа
        /// </summary>
        string Operation = "";
        public SimpleOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Заполнение операции как покупка
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void radioButton1_Click(object sender, RoutedEventArgs e)
        {
            textBlock6.Opacity = 1;
            textBlock7.Opacity = 0;
            Operation = "B";
        }
        /// <summary>
        /// Заполнение операции как продажа
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void radioButton2_Click(object sender, RoutedEventArgs e)
        {
            textBlock6.Opacity = 0;
            textBlock7.Opacity = 1;
            Operation = "S";
        }

        private string ClientComment()
        {
            return textBox3.Text.Replace(";", "").Replace("|", "");
        }

        /// <summary>
        /// Кнопка создания лимитоных заявок - печать в новом окне
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Comment (textBox3) is optional. Count, quantity, price and step are required, and a
            // direction must be chosen. A price or step left as a lone "-" counts as not filled.
            if (textBox1.Text != "" && textBox2.Text != "" && textBox4.Text != ""   && textBox5.Text != "" && Operation != "" && textBox4.Text != "-" && textBox5.Text != "-")
            {
                if (MainWindow.Instance.IsQuikStarted()) 
                {
                    InfoWindow newWindow = new InfoWindow();
                    // Each pass builds one limit order and asks GetTransId for a fresh TRANS_ID.
                    // The count is read as the Int32 that ValidateInt accepts.
                    for (int x = 0; x < Convert.ToInt32(textBox1.Text); x++)
                    {
                        if (Operation == "B")
                        {
                            // CLIENT_CODE carries the comment after "//", without ";" and "|".
                            // InfoWindow hides it in the preview but still sends it.
                            newWindow.Transactions += ("ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; " +
                                                       "\nCLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; " +
                                                        "\nTYPE=L; " +
                                                        "\nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; " +
                                                        "\nSECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; " +
                                                        "\nCLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; " +
                                                        "\nACTION=NEW_ORDER; " +
                                                        "\nOPERATION=" + Operation + "; " +
                                                        "\nPRICE=" + (Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox5.Text) * x).ToString() + "; " +
                                                        "\nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";|\n\n");

                        }
                        if (Operation == "S")
                        {
                            newWindow.Transactions += ("ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; " +
                                                        "\nCLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; " +
                                                        "\nTYPE=L; " +
                                                        "\nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; " +
                                                        "\nSECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; " +
                                                        "\nCLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; " +
                                                        "\nACTION=NEW_ORDER; " +
                                                        "\nOPERATION=" + Operation + "; " +
                                                        "\nPRICE=" + (Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox5.Text) * x).ToString() + "; " +
                                                        "\nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";|\n\n" );

                        }
                    }
                    // Columns and rows must exist before the dialog opens. Orders are only sent
                    // from its button.
                    newWindow.PrintParams(newWindow.Transactions);
                    
                    newWindow.ShowDialog();
                }
                else
                {
                    MessageBox.Show(MainWindow.Instance, "Quik не запущен!");
                }
            }
            else
            {
                MessageBox.Show(MainWindow.Instance, "Не корректно заполнены поля заявки");
            }
        }

        /// <summary>
        /// Проверка корректности ввода целых чисел
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void ValidateInt(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only used to check the text. Any text that fails to parse, empty text included,
                // is cleared.
                Convert.ToInt32(((TextBox)sender).Text);
            }
            catch
            {
                ((TextBox)sender).Text = "";
            }
        }
        /// <summary>
        /// Проверка корректности ввода дробных чисел
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void ValidateDecimal(object sender, TextChangedEventArgs e)
        {
            // A lone "-" is let through so the user can begin typing a negative number without it
            // being erased.
            if (((TextBox)sender).Text != "-")
            {
                try
                {
                    Convert.ToDecimal(((TextBox)sender).Text);
                }
                catch
                {
                    ((TextBox)sender).Text = "";
                }
            }
        }

        /// <summary>
        /// Отмена всех заявок
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Cancels all orders for the selected client within the class of the currently
            // selected security only.
            MainWindow.Instance.SendAsyncTransaction("TRANS_ID=" + MainWindow.Instance.GetTransId() +
                                                     "; CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass +
                                                     "; ACTION=KILL_ALL_ORDERS; CLIENT_CODE=" +
                                                     MainWindow.Instance.comboBox3.SelectedItem.ToString() + ";");
        }
    }
}

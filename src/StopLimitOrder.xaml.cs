/*
 * Builds a ladder of stop-limit orders for the security and client chosen in MainWindow's combo
 * boxes and hands the text to an InfoWindow. Radio buttons set the direction in Operation and the
 * lifetime in Expiry, and ValidateInt and ValidateDecimal clear text that does not parse.
 * button1_Click turns the fields into one transaction block per order. button2_Click instead sends
 * a single kill-all-stop-orders transaction at once. Fields end with ';' and each transaction ends
 * with '|'.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MultiOrder
{
    /// <summary>
    /// Логика взаимодействия для StopLimitOrder.xaml
    /// </summary>
    public partial class StopLimitOrder : UserControl
    {
        /// <summary>
        /// Stays empty until a direction button is clicked, and button1_Click builds nothing while
        /// it is empty.
        /// </summary>
        private string Operation = "";
        /// <summary>
        /// Holds TODAY, GTC or a yyyyMMdd date, and is copied into EXPIRY_DATE.
        /// </summary>
        private string Expiry = "TODAY";

        public StopLimitOrder()
        {
            InitializeComponent();
        }

        private void radioButton1_Click(object sender, RoutedEventArgs e)
        {
            // Only one of textBlock6 and textBlock7 shows, matching the direction; Opacity hides a
            // label without shifting the layout.
            textBlock6.Opacity = 1;
            textBlock7.Opacity = 0;
            Operation = "B";
            textBlock4.Text = "Начальный стоп-лимит,если цена >=";
        }

        private void radioButton2_Click(object sender, RoutedEventArgs e)
        {
            textBlock6.Opacity = 0;
            textBlock7.Opacity = 1;
            Operation = "S";
            textBlock4.Text = "Начальный стоп-лимит,если цена <=";
        }

        private string ClientComment()
        {
            // Semicolons and bars are removed because they end a field and a transaction in the
            // generated text.
            return textBox3.Text.Replace(";", "").Replace("|", "");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The comment field textBox3 is the only optional input.
            // A price, step or offset left as a lone "-" counts as not filled.
            if (textBox1.Text != "" && textBox2.Text != "" && textBox4.Text != "" && textBox5.Text != "" && textBox6.Text != "" && Operation != "" &&
                textBox4.Text != "-" && textBox5.Text != "-" && textBox6.Text != "-")
            {
                if (MainWindow.Instance.IsQuikStarted())
                {
                    InfoWindow newWindow = new InfoWindow();
                    // The count is read as an Int32, as ValidateInt accepts it, and a count of zero
                    // gives an empty list.
                    for (int i = 0; i < Convert.ToInt32(textBox1.Text); i++)
                    {
                        // Order i moves the stop by step*i away from the start. With start 100,
                        // step 0.5, offset 0.2 and count 3, buys give stops 100, 100.5 and 101
                        // with prices 100.2, 100.7 and 101.2. Sells give stops 100, 99.5 and 99
                        // with prices 99.8, 99.3 and 98.8.
                        if (Operation == "B")
                        {
                            // CLIENT_CODE joins the selected client and the comment with //.
                            // ACCOUNT takes _Firm from ClientList at comboBox3's index, so the
                            // combo box must list ClientList in the same order. GetTransId is
                            // called once per order.
                            newWindow.Transactions += "ACTION=NEW_STOP_ORDER; CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \n" +
                                "SECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \n" +
                                "CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \n" +
                                "OPERATION=" + Operation + "; \n" +
                                "QUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\n\n" +
                                "ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \n" +
                                "PRICE=" + (Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox6.Text) + Convert.ToDecimal(textBox5.Text) * i).ToString() + "; \n" +
                                "EXPIRY_DATE=" + Expiry + "; \n" +
                                "ACTIVE_TO_TIME=235959; \n" +
                                "ACTIVE_FROM_TIME=0; \n" +
                                "TRANS_ID=" + MainWindow.Instance.GetTransId() + "; \n" +
                                "STOPPRICE=" + (Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox5.Text) * i).ToString() + "; |\n";
                        }
                        if (Operation == "S")
                        {
                            // The sell block holds the same fields in another order, with the
                            // offset and step subtracted instead of added.
                            newWindow.Transactions += "CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \n" +
                                "SECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \n" +
                                "CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \n" +
                                "OPERATION=" + Operation + "; \n" +
                                "QUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\n\n" +
                                "ACTION=NEW_STOP_ORDER; " + "ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \n" +
                                "PRICE=" + (Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox6.Text) - Convert.ToDecimal(textBox5.Text) * i).ToString() + "; \n" +
                                "EXPIRY_DATE=" + Expiry + "; \n" +
                                "ACTIVE_TO_TIME=235959; \n" +
                                "ACTIVE_FROM_TIME=0; \n" +
                                "TRANS_ID=" + MainWindow.Instance.GetTransId() + "; \n" +
                                "STOPPRICE=" + (Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox5.Text) * i).ToString() + "; |\n";
                        }
                    }
                    // All orders are collected into one string on InfoWindow before it is shown
                    // modally.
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

        private void ValidateInt(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text that Convert.ToInt32 cannot read, such as letters or a value past the Int32
                // range, empties the whole field rather than dropping only the last key.
                Convert.ToInt32((sender as TextBox).Text);
            }
            catch
            {
                (sender as TextBox).Text = "";
            }
        }

        private void ValidateDecimal(object sender, TextChangedEventArgs e)
        {
            // A lone "-" passes so that negative values can be typed; button1_Click refuses a field
            // left as "-".
            if ((sender as TextBox).Text != "-")
            {
                try
                {
                    // Convert.ToDecimal reads with the current culture, the same one ToString uses
                    // when building PRICE and STOPPRICE.
                    Convert.ToDecimal((sender as TextBox).Text);
                }
                catch
                {
                    (sender as TextBox).Text = "";
                }
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Unlike button1_Click, this sends at once with no IsQuikStarted check. It uses the
            // class of the selected security and the selected client.
            MainWindow.Instance.SendAsyncTransaction("TRANS_ID=" + MainWindow.Instance.GetTransId() +
                "; CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; ACTION=KILL_ALL_STOP_ORDERS; CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + ";");
        }

        /// <summary>
        /// Takes the date the picker shows; with no date picked yet it keeps "TODAY", so choosing
        /// this mode without a date still sends a day order.
        /// </summary>
        private void radioButton5_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = true;
            Expiry = "TODAY";
            datePicker1_SelectedDateChanged(sender, null);
        }

        private void radioButton4_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            // The date is not used for GTC, so the picker is disabled.
            Expiry = "GTC";
        }

        private void radioButton3_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            // If the picker's change handler runs on this assignment, it writes today's date into
            // Expiry, so TODAY is set last to take effect.
            datePicker1.SelectedDate = DateTime.Now;
            datePicker1.Text = DateTime.Now.ToString();
            Expiry = "TODAY";
        }

        private void datePicker1_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!datePicker1.SelectedDate.HasValue)
                return;
            // Gives for example 20240315; a cleared date keeps the previous Expiry.
            Expiry = datePicker1.SelectedDate.Value.ToString("yyyy") + datePicker1.SelectedDate.Value.ToString("MM") + datePicker1.SelectedDate.Value.ToString("dd");
        }
    }
}

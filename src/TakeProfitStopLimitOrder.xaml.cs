/*
 * A WPF control that builds a batch of take-profit-and-stop-limit stop-order transactions as one
 * text, stepping prices from order to order. It shows that text in an InfoWindow. The side radio
 * buttons set Operation and relabel the controls, and the expiry radio buttons and date picker set
 * Expiry. button1_Click reads both fields together with the text boxes and MainWindow's current
 * security and client selections. button2_Click sends a single kill-all request built from the
 * same selections.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MultiOrder
{
    /// <summary>
    /// Логика взаимодействия для TakeProfitStopLimitOrder.xaml
    /// </summary>
    public partial class TakeProfitStopLimitOrder : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Empty until a side radio button is clicked, and button1_Click refuses to build while it
        /// is empty.
        /// </summary>
        string Operation = "";
        /// <summary>
        /// Written into EXPIRY_DATE of every transaction: TODAY, GTC or a yyyyMMdd date.
        /// </summary>
        string Expiry = "TODAY";
        public TakeProfitStopLimitOrder()
        {
            InitializeComponent();
            // Item 0 is the start entry and item 1 the final entry; SelectedIndex 1 reverses the
            // price ladder in button1_Click.
            comboBox1.SelectedIndex = 0;
            comboBox1.Items.Add("Начальный стоп-лимит,если цена >=");
            comboBox1.Items.Add("Конечный стоп-лимит,если цена >=");
        }
        private void radioButton1_Click(object sender, RoutedEventArgs e)
        {
            // Only one of the two blocks shows at a time; selling swaps them.
            textBlock6.Opacity = 1;
            textBlock7.Opacity = 0;
            Operation = "B";
            // The list is rebuilt with the same two entries and the comparison sign of this side,
            // so the index chosen keeps its meaning.
            comboBox1.Items.Clear();
            comboBox1.SelectedIndex = 0;
            comboBox1.Items.Add("Начальный стоп-лимит,если цена >=");
            comboBox1.Items.Add("Конечный стоп-лимит,если цена >=");
            textBlock9.Text = "Начальный тэйк-профит,если цена <=";
            textBlock11.Text = "Отступ от мин";
        }

        private void radioButton2_Click(object sender, RoutedEventArgs e)
        {
            textBlock6.Opacity = 0;
            textBlock7.Opacity = 1;
            Operation = "S";
            comboBox1.Items.Clear();
            comboBox1.SelectedIndex = 0;
            comboBox1.Items.Add("Начальный стоп-лимит,если цена <=");
            comboBox1.Items.Add("Конечный стоп-лимит,если цена <=");
            textBlock9.Text = "Начальный тэйк-профит,если цена >=";
            textBlock11.Text = "Отступ от макс";
        }
        private string ClientComment()
        {
            // ";" and "|" are removed because the built text uses them to end each field and each
            // transaction.
            return textBox3.Text.Replace(";", "").Replace("|", "");
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Every numeric field and a chosen side must be filled. The number fields hold only
            // text that parsed or a lone "-", so a field that Convert.ToDecimal reads below must
            // not be left as "-".
            if (textBox1.Text != "" && textBox2.Text != "" && textBox4.Text != "" && textBox5.Text != "" && textBox6.Text != "" && textBox7.Text != "" && textBox8.Text != "" && textBox9.Text != "" && textBox10.Text != "" && Operation != "" &&
                textBox4.Text != "-" && textBox5.Text != "-" && textBox6.Text != "-" && textBox7.Text != "-" && textBox8.Text != "-")
                if (MainWindow.Instance.IsQuikStarted())
                {
                    // Each order appends its fields to window.Transactions, ending with "|".
                    InfoWindow window = new InfoWindow();

                    // The order count is read as the Int32 that ValidateInt accepted.
                    for (int i = 0; i < Convert.ToInt32(textBox1.Text); i++)
                    {
                        decimal stopPrice2;
                        if (Operation == "B")
                        {
                            // Buy ladder from textBox4 rising by textBox5, e.g. 100 and 2 over 3
                            // orders gives 100, 102, 104.
                            stopPrice2 = Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox5.Text) * i;
                            if (comboBox1.SelectedIndex == 1)
                            {
                                // The same set in reverse: 100 + 3*2 - 2*(i+1) gives 104, 102,
                                // 100.
                                stopPrice2 = Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox1.Text) * Convert.ToDecimal(textBox5.Text) - Convert.ToDecimal(textBox5.Text) * (i + 1);
                            }
                            // Needs selections in comboBox2 and comboBox3, since ElementAt throws
                            // on index -1. STOPPRICE falls by textBox8 per order from textBox7,
                            // and PRICE is stopPrice2 plus textBox6.
                            window.Transactions += "ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \nCLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \nSECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \nCLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \nOPERATION=" + Operation + "; \nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\n\nACTION=NEW_STOP_ORDER; \nSTOPPRICE=" + (Convert.ToDecimal(textBox7.Text) - Convert.ToDecimal(textBox8.Text) * i).ToString() + "; \nSTOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER; \nOFFSET=" + textBox9.Text + ";\nOFFSET_UNITS=PRICE_UNITS; \nSPREAD=" + textBox10.Text + ";\nSPREAD_UNITS=PRICE_UNITS; \nMARKET_TAKE_PROFIT=NO; \nSTOPPRICE2=" + stopPrice2.ToString() + "; \nIS_ACTIVE_IN_TIME=NO; \nMARKET_STOP_LIMIT=NO;\nEXPIRY_DATE=" + Expiry + "; \nACTIVE_TO_TIME=235959; \nACTIVE_FROM_TIME=0; \nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; \nPRICE=" + (Convert.ToDecimal(textBox6.Text) + stopPrice2).ToString() + "; |\n";

                        }
                        if (Operation == "S")
                        {
                            // Sell mirror: 100 and 2 give 100, 98, 96, and mode 1 gives 96, 98,
                            // 100.
                            stopPrice2 = Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox5.Text) * i;
                            if (comboBox1.SelectedIndex == 1)
                            {
                                stopPrice2 = Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox1.Text) * Convert.ToDecimal(textBox5.Text) + Convert.ToDecimal(textBox5.Text) * (i + 1);
                            }
                            // Same keys as the buy text in another order. STOPPRICE rises by
                            // textBox8 per order, and PRICE is stopPrice2 minus textBox6.
                            window.Transactions += "ACTION=NEW_STOP_ORDER; \nCLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \nSECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \nCLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \nOPERATION=" + Operation + "; \nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\n\nSTOPPRICE=" + (Convert.ToDecimal(textBox7.Text) + Convert.ToDecimal(textBox8.Text) * i).ToString() + "; \nSTOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER; \nOFFSET=" + textBox9.Text + ";\nOFFSET_UNITS=PRICE_UNITS; \nSPREAD=" + textBox10.Text + ";\nSPREAD_UNITS=PRICE_UNITS; \nMARKET_TAKE_PROFIT=NO; \nSTOPPRICE2=" + stopPrice2.ToString() + "; \nIS_ACTIVE_IN_TIME=NO; \nMARKET_STOP_LIMIT=NO;\nEXPIRY_DATE=" + Expiry + "; \nACTIVE_TO_TIME=235959; \nACTIVE_FROM_TIME=0; \nACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; \nPRICE=" + (stopPrice2 - Convert.ToDecimal(textBox6.Text)).ToString() + "; |\n";
                        }
                    }
                    // A count of 0 or below adds nothing in the loop. ShowDialog blocks until the
                    // window closes.
                    window.PrintParams(window.Transactions);
                    window.ShowDialog();
                }
                else
                {
                    MessageBox.Show(MainWindow.Instance, "Quik не запущен!");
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
                // Empty text, a lone "-", non-digits or a value beyond Int32 throw here, so the
                // box is cleared.
                Convert.ToInt32((sender as TextBox).Text);
            }
            catch
            {
                (sender as TextBox).Text = "";
            }
        }
        private void ValidateDecimal(object sender, TextChangedEventArgs e)
        {
            // A lone "-" is let through so a negative number can be typed. Convert.ToDecimal reads
            // with the current culture here and in button1_Click alike.
            if ((sender as TextBox).Text != "-")
            {
                try
                {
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
            // Carries only the class code and the client code of the current selections, with no
            // SECCODE. Unlike button1_Click it checks neither the fields nor whether Quik is
            // started.
            MainWindow.Instance.SendAsyncTransaction("TRANS_ID=" + MainWindow.Instance.GetTransId() + "; CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; ACTION=KILL_ALL_STOP_ORDERS; CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + ";");
        }

        private void radioButton5_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = true;
            // Expiry stays TODAY until a date is picked; datePicker1_SelectedDateChanged then
            // writes it as yyyyMMdd, e.g. 20240105, here too for a date the picker still shows.
            Expiry = "TODAY";
            // Called directly with a null argument; the handler reads only the picker.
            datePicker1_SelectedDateChanged(sender, null);
        }

        private void radioButton4_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            Expiry = "GTC";
        }

        private void radioButton3_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            // Changing the date can raise datePicker1_SelectedDateChanged, which writes a date
            // into Expiry. Expiry is therefore set last, so it ends up TODAY.
            datePicker1.SelectedDate = DateTime.Now;
            datePicker1.Text = DateTime.Now.ToString();
            Expiry = "TODAY";
        }

        private void datePicker1_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no date picked, Expiry keeps its value.
            if (!datePicker1.SelectedDate.HasValue)
                return;
            // The three parts joined give the same result as the single format "yyyyMMdd".
            Expiry = datePicker1.SelectedDate.Value.ToString("yyyy") + datePicker1.SelectedDate.Value.ToString("MM") + datePicker1.SelectedDate.Value.ToString("dd");
        }
    }
}

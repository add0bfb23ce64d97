/*
 * Builds a ladder of take-profit stop orders as transaction text for the QUIK terminal and shows
 * it in a modal InfoWindow. The buy and sell radio handlers set the side and relabel the form. The
 * expiry radios and the date picker keep Expiry as TODAY, GTC or a yyyyMMdd date. The upload
 * button checks the fields, then appends one transaction per order, each priced one step further
 * from the start price. Security, client and account come from the combo boxes and lists on
 * MainWindow.Instance, so a selection must exist there first; another button sends a single
 * request that removes all stop orders.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MultiOrder
{
    public partial class TakeProfitOrder : System.Windows.Controls.UserControl
    {
        #region Данные
        //Дата экспирации(заявка дейсвтительна сегодня или до конкретного дня либо бессрочно)
        string Expiry = "TODAY";
        //операция BUY/SELL
        string Operation = "";
        #endregion

        public TakeProfitOrder()
        {
            InitializeComponent();
        }

        #region EventHendler
        /// <summary>
        /// buy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton1_Click(object sender, RoutedEventArgs e)
        {
            // Buy shows textBlock6 and hides textBlock7 by opacity, and the sell handler does the
            // reverse. "B" is written into OPERATION and selects the branch in button1_Click that
            // lowers the price for each later order.
            textBlock6.Opacity = 1;
            textBlock7.Opacity = 0;
            Operation = "B";
            textBlock4.Text = "Начальный тэйк-профит,если цена <=";
            textBlock8.Text = "Отступ от мин"; 
        }

        /// <summary>
        /// sell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton2_Click(object sender, RoutedEventArgs e)
        {
            // "S" selects the branch in button1_Click that raises the stop price by one step for
            // each later order.
            textBlock6.Opacity = 0;
            textBlock7.Opacity = 1;
            Operation = "S";
            textBlock4.Text = "Начальный тэйк-профит,если цена >=";
            textBlock8.Text = "Отступ от макс";
        }

        private string ClientComment()
        {
            // In the built text ';' ends each field and '|' ends each transaction, so both are
            // stripped from the comment; for example "a;b|c" becomes "abc".
            return textBox3.Text.Replace(";", "").Replace("|", "");
        }

        /// <summary>
        /// Кнопка выгрузки транзакций
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The comment field textBox3 may be empty. Operation stays "" until a side is chosen,
            // so nothing can be built before that. A start price or step left as a lone "-" counts
            // as not filled.
            if (textBox1.Text != "" && textBox2.Text != "" && textBox4.Text != "" && textBox5.Text != "" && textBox6.Text != "" &&
                textBox7.Text != "" && Operation != "" && textBox4.Text != "-" && textBox5.Text != "-")
            {
                if (MainWindow.Instance.IsQuikStarted())
                {
                    // The transaction text is built up in this window's Transactions and shown in
                    // the same window after the loop.
                    InfoWindow newWindow = new InfoWindow();
                    // The count is parsed again on every pass, as the Int32 that ValidateInt accepts.
                    // Zero or a negative count builds no orders, and the dialog opens with no
                    // transactions.
                    for (int i = 0; i < Convert.ToInt32(textBox1.Text); i++)
                    {
                        if (Operation == "B")
                        {
                            // Buy ladder: STOPPRICE is start − step × i, so a start of 100 and a
                            // step of 0.5 give 100, 99.5 and 99 for three orders; a negative step
                            // makes the ladder climb instead. GetTransId is called once per pass,
                            // so each order carries its own TRANS_ID.
                            newWindow.Transactions = newWindow.Transactions +
                                "CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \n" +
                                "SECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \n" +
                                "CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \n" +
                                "OPERATION=" + Operation + "; \nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\nACTION=NEW_STOP_ORDER; " +
                                "ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \nSTOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER; " + 
                                "\nSTOPPRICE=" + (Convert.ToDecimal(textBox4.Text) - Convert.ToDecimal(textBox5.Text) * i).ToString() + "; \n" +
                                "EXPIRY_DATE=" + Expiry + ";\nACTIVE_TO_TIME=235959; \nACTIVE_FROM_TIME=0; \nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; " +
                                "\nOFFSET=" + textBox6.Text + ";\nOFFSET_UNITS=PRICE_UNITS; \nSPREAD=" + textBox7.Text + ";\nSPREAD_UNITS=PRICE_UNITS;|\n\n";
                        }
                        if (Operation == "S")
                        {
                            // Sell ladder: STOPPRICE is start + step × i, so 100 and 0.5 give 100,
                            // 100.5 and 101. Apart from the price and one extra space after
                            // EXPIRY_DATE, the text matches the buy branch.
                            newWindow.Transactions = newWindow.Transactions +
                                "CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + "//" + ClientComment() + "; \n" +
                                "SECCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecCode + "; \n" +
                                "CLASSCODE=" + MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + "; \n" +
                                "OPERATION=" + Operation + "; \nQUANTITY=" + MainWindow.Instance.CheckQiuk(textBox2.Text) + ";\nACTION=NEW_STOP_ORDER; " +
                                "ACCOUNT=" + MainWindow.Instance.ClientList.ElementAt(MainWindow.Instance.comboBox3.SelectedIndex)._Firm + "; \nSTOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER; " + 
                                "\nSTOPPRICE=" + (Convert.ToDecimal(textBox4.Text) + Convert.ToDecimal(textBox5.Text) * i).ToString() + "; \n" +
                                "EXPIRY_DATE=" + Expiry + "; \nACTIVE_TO_TIME=235959; \nACTIVE_FROM_TIME=0; \nTRANS_ID=" + MainWindow.Instance.GetTransId() + "; " +
                                "\nOFFSET=" + textBox6.Text + ";\nOFFSET_UNITS=PRICE_UNITS; \nSPREAD=" + textBox7.Text + ";\nSPREAD_UNITS=PRICE_UNITS;|\n\n";
                        }
                    }
                    // ShowDialog blocks until the window closes, so this click handler returns
                    // only after that.
                    newWindow.PrintParams(newWindow.Transactions);
                    newWindow.ShowDialog();
                }
                else
                {
                    MessageBox.Show(MainWindow.Instance,"Quik не запущен!");
                }
            }
            else
            {
                MessageBox.Show(MainWindow.Instance, "Не корректно заполнены поля заявки");
            }
        }

        /// <summary>
        /// Валидация textbox на ввод целочисленного значения
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateInt(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any text that isn't an Int32 is wiped on each change. This includes a value past
                // 2147483647 and a lone "-", so a minus sign can't be typed as the first character
                // here.
                Convert.ToInt32((sender as System.Windows.Controls.TextBox).Text);
            }
            catch
            {
                (sender as System.Windows.Controls.TextBox).Text = "";
            }
        }

        /// <summary>
        /// Валидация textbox на ввод десятичного значения
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateDecimal(object sender, TextChangedEventArgs e)
        {
            // A lone "-" is let through so a negative number can be typed one character at a time;
            // button1_Click still refuses it for the start price and step. Convert.ToDecimal uses
            // the current culture, so the accepted decimal separator follows it.
            if ((sender as System.Windows.Controls.TextBox).Text != "-")
            {
                try
                {
                    Convert.ToDecimal((sender as System.Windows.Controls.TextBox).Text);
                }
                catch
                {
                    (sender as System.Windows.Controls.TextBox).Text = "";
                }
            }
        }

        /// <summary>
        /// Кнопка удаления всех заявовк
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Sent at once, with no dialog and no IsQuikStarted check, for the class of the
            // selected security and the selected client code. It needs both combo boxes to have a
            // selection.
            MainWindow.Instance.SendAsyncTransaction("TRANS_ID=" + MainWindow.Instance.GetTransId() + "; CLASSCODE=" + 
                MainWindow.Instance.SecList.ElementAt(MainWindow.Instance.comboBox2.SelectedIndex).SecClass + 
                "; ACTION=KILL_ALL_STOP_ORDERS; CLIENT_CODE=" + MainWindow.Instance.comboBox3.SelectedItem.ToString() + ";");
        }
        
        /// <summary>
        /// Дата экспирации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton5_Click(object sender, RoutedEventArgs e)
        {
            // "До даты": Expiry takes the date that datePicker1 shows, and stays TODAY while none
            // is picked.
            datePicker1.IsEnabled = true;
            // Expiry is reset before the picker is read, so a GTC left from an earlier choice
            // doesn't remain when no date is picked. The handler is called with null arguments
            // because it reads only datePicker1.
            Expiry = "TODAY";
            datePicker1_SelectedDateChanged(sender, null);
        }

        private void radioButton4_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            // GTC leaves the order with no end date, and the picker is disabled because its date
            // is no longer used.
            Expiry = "GTC";
        }

        /// <summary>
        /// "Сегодня", which is checked at start.
        /// </summary>
        private void radioButton3_Click(object sender, RoutedEventArgs e)
        {
            datePicker1.IsEnabled = false;
            // The picker is reset to the current moment while disabled. Expiry is assigned last so
            // that it ends as TODAY.
            datePicker1.SelectedDate = DateTime.Now;
            datePicker1.Text = DateTime.Now.ToString();
            Expiry = "TODAY";
        }

        private void datePicker1_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A cleared picker leaves Expiry as it was.
            if (!datePicker1.SelectedDate.HasValue)
                return;
            // The result is a four-digit year followed by a two-digit month and a two-digit day,
            // with the time part dropped; month 3, day 5 end in "0305".
            Expiry = datePicker1.SelectedDate.Value.ToString("yyyy") + datePicker1.SelectedDate.Value.ToString("MM") + datePicker1.SelectedDate.Value.ToString("dd");
        }

        #endregion
    }
}

/*
 * Shows a batch of order transactions as a table and sends them when the user confirms.
 * Transactions holds records of "KEY=VALUE;" pairs, with records separated by '|'. PrintParams
 * reads that field, not its argument, so callers must fill Transactions first. It builds the
 * columns from the keys of the first record and adds one UserTableItem row per record. Each column
 * binds by key name, and UserTableItem answers those names as dynamic members. button1_Click sends
 * the raw record strings through MainWindow.Instance and closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MultiOrder
{
    public partial class InfoWindow : Window
    {
        /// <summary>
        /// Describes one table column. A column with IsShow false gets no grid column but still
        /// appears in the header context menu.
        /// </summary>
        public class Column
        {
            public string Header { get; set; }
            public string DisplayMemberBinding { get; set; }
            public double Width { get; set; }
            public bool IsShow = true;
        }

        /// <summary>
        /// Assigned by CreateGrid and shown as the ListView's view.
        /// </summary>
        public GridView myGridView;
        /// <summary>
        /// Filled by PrintParams from the keys of the first record before CreateGrid is called.
        /// </summary>
        public Collection<Column> Columns = new Collection<Column>();
        public string Transactions = "";

        /// <summary>
        /// Created on first use in PrintParams and then reused, so a later call adds rows after the
        /// existing ones.
        /// </summary>
        public Collection<UserTableItem> TableItems;
        /// <summary>
        /// Holds the row being built for the current record; it is set back to null after the row
        /// is added to TableItems.
        /// </summary>
        public dynamic UserItem;

        public InfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Инициализация и задание параметров нового GridView
        /// </summary>
        /// <param name="Columns">Коллекция именений столбцов, которые можно поменять</param>
        public void CreateGrid(Collection<Column> Columns)
        {
            myGridView = CreateGridView(Columns);
            listView1.View = myGridView;
        }

        /// <summary>
        /// Создание GridView и задание всех параметров для строк
        /// </summary>
        /// <param name="Columns">Коллекция именений столбцов, которые можно поменять</param>
        /// <returns></returns>
        public GridView CreateGridView(Collection<Column> Columns)
        {
            GridView myGridView = new GridView { AllowsColumnReorder = true };
           
            // Only columns with IsShow set get a GridViewColumn.
            foreach (Column val in Columns )
            {
                if (val.IsShow)
                {
                    // The binding path is the raw key, such as "PRICE", which
                    // UserTableItem.TryGetMember resolves on each row.
                    GridViewColumn gridViewColumn = new GridViewColumn
                    {
                        DisplayMemberBinding = new System.Windows.Data.Binding(val.DisplayMemberBinding),
                        Header = val.Header,
                        Width = val.Width
                    };
                    myGridView.Columns.Add(gridViewColumn);
                }
            }

            myGridView.ColumnHeaderContextMenu = new ContextMenu();

            // The menu lists every column with a non-empty header, including hidden ones, each
            // checked according to IsShow.
            for (int y = 0; y < Columns.Count; y++)
            {
                if (Columns[y].Header != "")
                {
                    MenuItem item = new MenuItem
                    {
                        Header = Columns[y].Header,
                        Name = Columns[y].DisplayMemberBinding,
                        IsChecked = Columns[y].IsShow
                    };
                    myGridView.ColumnHeaderContextMenu.Items.Add(item);
                }
            }

            return myGridView;
        }



        /// <summary>
        /// Печать окна с транзакциями и заполнение таблицы
        /// </summary>
        /// <param name="p">Список транзакций</param>
        public void PrintParams(string p)
        {
            int x = 1;
            // The text after the last '|' is "\n\n", two characters, so the length check below
            // ends the loop there.
            foreach(string val in Transactions.Split('|'))
            {
                if (val.Count()<3)
                {
                    break;
                }
                // Unless IsTorvetraQuik is set, at most 3 transactions are shown. button1_Click
                // applies the same limit when sending.
                if (!MainWindow.Instance.IsTorvetraQuik && x>3)
                {
                    break;
                }
                // Only the first record defines the columns, so keys that appear only in later
                // records get no column.
                if (x == 1)
                {
                    foreach (string val2 in val.Split(';'))
                    {
                        // Parsing stops at the first segment without '='; after a record's final
                        // ';' that segment is empty or only whitespace.
                        if (val2.IndexOf("=") == -1)
                        {
                            break;
                        }
                        // The key is the text before '=' with newlines removed and trimmed, so
                        // "\nPRICE=101.5" gives "PRICE". Keys that ReturnName maps to "" get no
                        // column.
                        if (ReturnName(val2.Replace("\n", "").Split('=')[0].Trim()) != "")
                        {
                            Columns.Add(new Column
                            {
                                Header = ReturnName(val2.Replace("\n", "").Split('=')[0].Trim()),
                                DisplayMemberBinding = val2.Replace("\n", "").Split('=')[0].Trim(),
                                Width = 80
                            });
                        }
                    }
                    CreateGrid(Columns);
                }

                
                foreach (string val3 in val.Split(';'))
                {
                    if (val3.IndexOf("=") == -1)
                    {
                        break;
                    }
                    // Every pair is stored in the row, hidden keys included, since rows keep all
                    // pairs whatever the columns show.
                    if (UserItem == null)
                    {
                        UserItem = new UserTableItem();
                    }
                    // Split('=')[1] keeps only the text between the first and second '=', and
                    // ReturnParam then translates and trims it.
                    UserItem.SetItem(val3.Replace("\n", "").Split('=')[0].Trim(), ReturnParam(val3.Replace("\n", "").Split('=')[1].Trim()));
                }
                if (TableItems == null)
                {
                   TableItems = new Collection<UserTableItem>();
                }
                if (UserItem != null)
                {
                    TableItems.Add(UserItem);
                    
                    // Collection<T> raises no change notifications, so clearing and resetting
                    // ItemsSource makes the ListView read the new row.
                    listView1.ItemsSource = null;
                    listView1.ItemsSource = TableItems;
                    UserItem = null;
                }
                x++;
            }
        }

        /// <summary>
        /// Перевод с англ на русский основных полей таблицы
        /// </summary>
        /// <param name="name">Строка с англ.названием</param>
        /// <returns>Строку с русс.названием</returns>
        private string ReturnName(string name)
        {
            // Known keys get a Russian header, and keys mapped to "" are hidden. Any other key is
            // returned unchanged and becomes a column headed by its raw name.
            switch (name)
            {
                case "ACTION":
                    name = "";
                    break;
                case "ACCOUNT":
                    name = "";
                    break;
                case "TRANS_ID":
                    name = "";
                    break;
                case "CLASSCODE":
                    name = "Код класса";
                    break;
                case "SECCODE":
                    name = "Код бумаги";
                    break;
                case "OPERATION":
                    name = "Направление";
                    break;
                case "QUANTITY":
                    name = "Количество";
                    break;
                case "CLIENT_CODE":
                    name = "Код клиента";
                    break;
                case "STOPPRICE":
                    name = "Стоп-цена";
                    break;
                case "PRICE":
                    name = "Цена";
                    break;
                case "EXPIRY_DATE":
                    name = "";
                    break;
                case "TYPE":
                    name = "";
                    break;
                case "STOP_ORDER_KIND":
                    name = "";
                    break;
                case "OFFSET":
                    name = "Отступ от макс/мин";
                    break;
                case "OFFSET_UNITS":
                    name = "";
                    break;
                case "SPREAD":
                    name = "Защитный спрэд";
                    break;
                case "SPREAD_UNITS":
                    name = "";
                    break;
                case "MARKET_TAKE_PROFIT":
                    name = "";
                    break;
                case "STOPPRICE2":
                    name = "Стоп-цена 2";
                    break;
                case "IS_ACTIVE_IN_TIME":
                    name = "";
                    break;
                case "ACTIVE_FROM_TIME":
                    name = "";
                    break;
                case "ACTIVE_TO_TIME":
                    name = "";
                    break;
                case "MARKET_STOP_LIMIT":
                    name = "";
                    break;
            }
            return name;
        }
        /// <summary>
        /// Перевод с англ на русский для операций B и S
        /// </summary>
        /// <param name="name">Строка с англ.названием</param>
        /// <returns>Строку с русс.названием</returns>
        private string ReturnParam(string name)
        {
            switch (name)
            {
                case "B":
                    name = "Покупка";
                    break;
                case "S":
                    name = "Продажа";
                    break;
            }
            // After mapping B and S, the value is cut at the first "//" or '|'. For example,
            // "CL1//note" gives "CL1", so the comment appended to CLIENT_CODE stays out of the
            // table.
            return name.Replace("//", "|").Split('|')[0];
        }
        /// <summary>
        /// Кнопка отправить
        /// </summary>
        /// <param name="sender">Объект вызова</param>
        /// <param name="e">Аргументы события</param>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // x is increased before the limit check, so when the limit applies the fourth record
            // stops the loop.
            int x = 0;
            // Sends the raw transaction strings, not the table rows. The same 3-transaction limit
            // as PrintParams applies unless IsTorvetraQuik is set, and the same length check stops
            // at the trailing newlines.
            foreach(string val in Transactions.Split('|'))
            {
                if (val.Count()<3)
                {
                    break;
                }
                x += 1;
                if (!MainWindow.Instance.IsTorvetraQuik && x>3)
                {
                    break;
                }
                // All newlines and spaces are removed, including any inside values. For example,
                // "ACCOUNT=A; \nTYPE=L; " becomes "ACCOUNT=A;TYPE=L;".
                MainWindow.Instance.SendAsyncTransaction(val.Replace("\n", "").Replace(" ", ""));
            }
            // The window closes after the loop, whatever number of records was sent.
            this.Close();
        }
        /// <summary>
        /// Пользовательский элемент для ListView
        /// </summary>
        public class UserTableItem : DynamicObject
        {
            /// <summary>
            /// One key and value pair of a row.
            /// </summary>
            public class _item
            {
                public string Name { get; set; }
                public string Content { get; set; }
            }

            /// <summary>
            /// The row's pairs in insertion order, with at most one pair per name, because SetItem
            /// replaces the value of a name already present.
            /// </summary>
            public Collection<_item> Item = new Collection<_item>();

            /// <summary>
            /// An existing name keeps its position and gets the new Content; a new name is added at
            /// the end.
            /// </summary>
            public void SetItem(string Name, string Content)
            {
                if (Item.FirstOrDefault(N => N.Name == Name) != null)
                {
                    Item.FirstOrDefault(N => N.Name == Name).Name = Name;
                    Item.FirstOrDefault(N => N.Name == Name).Content = Content;
                    return;
                }
                Item.Add(new _item { Name = Name, Content = Content });
            }

            /// <summary>
            /// Returns "" when the row has no such name, so a missing value shows as blank.
            /// </summary>
            public string GetPropertyValue(string propertyName)
            {
                string tempPropVal = "";
                if (Item.FirstOrDefault(N => N.Name == propertyName) != null) 
                {
                    tempPropVal = Item.FirstOrDefault(N => N.Name == propertyName).Content;
                }
                
                return tempPropVal;
            }

            /// <summary>
            /// Any member name binds, because GetPropertyValue returns "" instead of null for
            /// unknown names. A row without a column's key therefore shows an empty cell.
            /// </summary>
            public override bool TryGetMember(System.Dynamic.GetMemberBinder binder, out object result)
            {
                result = this.GetPropertyValue(binder.Name);
                if (result != null)
                    return true;
                return false;
            }

        }

    }
}

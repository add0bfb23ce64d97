/*
 * Sets the static Instance before Init runs, so code reached from Init onward can already use this
 * window.
 */
namespace MultiOrder {
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow() 
        {
                this.InitializeComponent();

            MainWindow.Instance = this;

            Init();
        }
    }
}

// Stand-in for the framework's dialog model (outside code): shows a clone of a model in a dialog and hands the clone back.
// The plain views of the message and OK/cancel dialogs are in Themes/Generic.xaml.
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]

namespace Framework.UI
{
    using System.Windows;

    public class DialogModel
    {
        // Held as object so the type loads where WPF is absent (tests under Mono).
        private object _window;

        public bool? DialogResult { get; set; }

        /// <summary>Shows a clone of the model in a modal window (its view comes from the DataTemplate for its type)
        /// and returns the clone, so the given model keeps its values when the dialog is cancelled.</summary>
        public static DialogModel OpenDialog(DialogModel model, Window owner)
        {
            model = (DialogModel)model.Clone();
            Window window = new Window { Content = model, Owner = owner, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            window.WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            model._window = window;
            window.ShowDialog();
            model._window = null;
            return model;
        }

        /// <summary>The window showing this model while OpenDialog runs.</summary>
        public Window TemplatedDialog
        {
            get { return this._window as Window; }
        }

        public void Ok()
        {
            this.DialogResult = true;
            this.Close();
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        public void Close()
        {
            Window window = this._window as Window;
            if (window != null)
            {
                window.Close();
            }
        }
    
        /// <summary>Opens the dialog over the window with the handle (or the owner); the click-away mode and
        /// placement are not used here.</summary>
        public static DialogModel OpenDialog(DialogModel model, Window owner, ClickAwayMode clickAwayMode, object placement, bool modal, System.IntPtr ownerHandle)
        {
            return OpenDialog(model, owner);
        }
}
}

/*
 * Abstract base for view models: derived classes set up with a Dispatcher in Init, release in
 * UnInit and run actions through Invoke. OnPropertyChanged raises one PropertyChanged event per
 * given name, in order.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace CommonUtils
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public abstract void Init(Dispatcher dispatcher);
        public abstract void UnInit();
        
        public abstract void Invoke(System.Action a);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(params string[] properties)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                foreach (var property in properties)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }
        }

        /// <summary>
        /// Command hooks that always allow execution, whatever the parameter.
        /// </summary>
        protected bool CanExcute(object parameter)
        {
            return true;
        }

        protected bool CanExcute()
        {
            return true;
        }
    }
}

/*
 * Base for bindable models: derived classes call OnPropertyChanged with a property name to raise
 * PropertyChanged, and nothing is raised while no handler is attached.
 */
using System.ComponentModel;

namespace CommonUtils
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

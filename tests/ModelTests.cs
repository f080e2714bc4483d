/*
 * Checks the change-notification bases through small subclasses: ModelBase must tolerate raising
 * with no subscriber, and ViewModelBase must raise one PropertyChanged per name, in order, with
 * nothing for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Xunit;

namespace CommonUtils.Tests
{
    public class ModelTests
    {
        private class Person : ModelBase
        {
            public void Rename() { OnPropertyChanged("Name"); }
        }

        private class PersonViewModel : ViewModelBase
        {
            public Dispatcher Dispatcher;
            public override void Init(Dispatcher dispatcher) { Dispatcher = dispatcher; }
            public override void UnInit() { Dispatcher = null; }
            /// <summary>
            /// Runs the action inline, so the test needs no dispatcher loop to see events raised
            /// inside Invoke.
            /// </summary>
            public override void Invoke(Action a) { a(); }
            public void Raise(params string[] names) { OnPropertyChanged(names); }
            /// <summary>
            /// Calls both CanExcute overloads; the test expects both to return true by default.
            /// </summary>
            public bool CanSave() { return CanExcute(null) && CanExcute(); }
        }

        [Fact]
        public void ModelBaseNotifiesSubscriberAndToleratesNone()
        {
            var person = new Person();
            // Raised before anyone subscribes; this must not throw, and the later handler must not
            // see it.
            person.Rename();
            string changed = null;
            person.PropertyChanged += (s, e) => changed = e.PropertyName;
            person.Rename();
            Assert.Equal("Name", changed);
        }

        [Fact]
        public void ViewModelBaseRaisesOneEventPerNameInOrder()
        {
            var viewModel = new PersonViewModel();
            viewModel.Init(Dispatcher.CurrentDispatcher);
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            viewModel.Invoke(() => viewModel.Raise("Name", "Age"));
            // With no names, nothing is raised, so the list stays at exactly "Name", "Age".
            viewModel.Raise();

            Assert.Equal(new[] { "Name", "Age" }, changed);
            Assert.True(viewModel.CanSave());
            viewModel.UnInit();
        }
    }
}

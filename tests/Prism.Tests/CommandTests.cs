/*
 * Checks that DelegateCommand<string> asks its can-execute function on every call, and raises
 * CanExecuteChanged only when RaiseCanExecuteChanged is called.
 */
using System.Windows.Input;
using Prism.Commands;
using Xunit;

namespace Prism.Tests
{
    public class CommandTests
    {
        [Fact]
        public void CanExecuteFollowsItsFunctionAndRaiseCanExecuteChangedTellsListeners()
        {
            bool allowed = false;
            string executed = null;
            var command = new DelegateCommand<string>(s => executed = s, s => allowed);
            int changes = 0;
            command.CanExecuteChanged += (s, e) => changes++;

            // Called through ICommand, whose methods take an object parameter.
            Assert.False(((ICommand)command).CanExecute("a"));
            allowed = true;
            command.RaiseCanExecuteChanged();
            Assert.True(((ICommand)command).CanExecute("a"));
            // Flipping allowed raised nothing by itself; the one change comes from the explicit
            // raise.
            Assert.Equal(1, changes);

            ((ICommand)command).Execute("b");
            Assert.Equal("b", executed);
        }
    }
}

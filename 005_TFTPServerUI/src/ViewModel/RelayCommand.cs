using System;
using System.Windows.Input;

namespace TFTPServer.UI.ViewModel
{
	/// <summary>
	/// A command over delegates that takes no parameter; see RelayCommand&lt;T&gt;.
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		public RelayCommand(Action execute) : this(execute, null, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute) : this(execute, canExecute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute, string text)
			: base(parameter => execute(), canExecute == null ? null : new Predicate<object>(parameter => canExecute()), text)
		{
		}
	}

	/// <summary>
	/// A command over delegates; Text is its caption for menus and buttons. WPF's CommandManager
	/// tells bound controls when to ask CanExecute again.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> _execute;
		private readonly Predicate<T> _canExecute;

		public RelayCommand(Action<T> execute) : this(execute, null, null)
		{
		}

		public RelayCommand(Action<T> execute, Predicate<T> canExecute) : this(execute, canExecute, null)
		{
		}

		public RelayCommand(Action<T> execute, Predicate<T> canExecute, string text)
		{
			_execute = execute;
			_canExecute = canExecute;
			Text = text;
		}

		public string Text { get; private set; }

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute((T)parameter);
		}

		public void Execute(object parameter)
		{
			_execute((T)parameter);
		}
	}
}

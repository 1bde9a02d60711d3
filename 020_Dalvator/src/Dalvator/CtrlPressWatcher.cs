/*
 * Raises Pressed when either Ctrl key goes down while neither was down before. It tracks both keys
 * in the input manager's pre-process stage and seeds their state from the keyboard in the
 * constructor. Dispose must be called to unhook the handler from the static InputManager.
 */
using System;

using System.Windows.Input;

namespace Dalvator;

public class CtrlPressWatcher : IDisposable
{
	public bool IsDown => isLeftDown || isRightDown;
	private bool isLeftDown;
	private bool isRightDown;

	public event EventHandler Pressed;

	public CtrlPressWatcher()
	{
		InputManager.Current.PreProcessInput += OnPreProcessInput;
		isLeftDown = Keyboard.IsKeyDown(Key.LeftCtrl);
		isRightDown = Keyboard.IsKeyDown(Key.RightCtrl);
	}

	private void OnPreProcessInput(object sender, PreProcessInputEventArgs e)
	{
		if (e.StagingItem.Input is not KeyEventArgs keyEventArgs)
		{
			return;
		}

		var oldIsDown = IsDown;
		switch (keyEventArgs.Key)
		{
			case Key.LeftCtrl:
				isLeftDown = (keyEventArgs.KeyStates & KeyStates.Down) != 0;
				break;
			case Key.RightCtrl:
				isRightDown = (keyEventArgs.KeyStates & KeyStates.Down) != 0;
				break;
			default:
				return;
		}

		// Only the change from no Ctrl key down to some Ctrl key down fires, so pressing the
		// second Ctrl key while the first is held raises nothing.
		if (!oldIsDown && IsDown)
		{
			Pressed?.Invoke(this, EventArgs.Empty);
		}
	}

	public void Dispose()
	{
		InputManager.Current.PreProcessInput -= OnPreProcessInput;
	}
}

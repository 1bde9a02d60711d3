using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvator
{
    public partial class TextObject : UserControl
    {
        public TextObject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the rendered element to the view model once layout exists.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as VisualObjectVM).OnViewReady(MainElement);
        }

        /// <summary>
        /// Pushes the typed text to the view model when focus leaves, so OnTextChanged, with its
        /// undo entry or removal, runs once per edit rather than per keystroke; the edit ends
        /// after that, so EndEdit sees the text.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            (DataContext as TextObjectVM)?.EndEditCommand.Execute(null);
        }
    }
}

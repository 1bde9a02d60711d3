/*
 * Base view model that, on each LanguageChangedMessage, lets subclasses refresh through
 * OnLanguageChanged. It then raises PropertyChanged with an empty name, which signals that every
 * property changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Dalvator;

public class LocalizableObservableObject: ObservableObject
{
	public LocalizableObservableObject()
	{
		WeakReferenceMessenger.Default.Register<LanguageChangedMessage>(this, (r, _) =>
		{
			var self = (LocalizableObservableObject) r;
			self.OnLanguageChanged();
			self.OnPropertyChanged(string.Empty);
		});
	}
	
	[UIThread]
	protected virtual void OnLanguageChanged()
	{
	}
}

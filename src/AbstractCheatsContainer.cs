/*
 * Base for per-scene cheat option sets. Subclasses report changes through OnPropertyChanged, and
 * CheatsSystem calls Update on the active set each frame.
 */
using System.ComponentModel;
using JetBrains.Annotations;

public abstract class AbstractCheatsContainer : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
	}

	public abstract void Update();
}

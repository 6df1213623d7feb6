/*
 * Holds the general and tweak options shown in the debug options panel, reached through the single
 * static Current instance. The general setters write straight through to Time, ToscanaBlackboard,
 * LivesSystem or the savegame and then raise PropertyChanged with the property name. CheatsSystem
 * writes Lives and Coins every frame. The nested attributes only carry range, step, sort and
 * display-name values for properties and methods.
 */
using System;
using System.ComponentModel;

public class SROptions
{
	/// <summary>
	/// Kept here and used only when DebugSync passes it to TweaksSystem.
	/// </summary>
	private string forcedTweaksFile = "None";
	
	[Category("General")]
	public float TimeScale
	{
		get { return UnityEngine.Time.timeScale; }
		set
		{
			UnityEngine.Time.timeScale = value;

			// Raised after the write, so a listener that reads through the getter sees the new
			// value.
			OnPropertyChanged("TimeScale");
		}
	}

	[Category("General")]
	public bool DisableTutorials
	{
		get { return ToscanaBlackboard.Instance.DisableTutorials; }
		set
		{
			ToscanaBlackboard.Instance.DisableTutorials = value; 
			
			OnPropertyChanged("DisableTutorials");
		}
	}

	[Category("General")]
	public int Lives
	{
		get { return  LivesSystem.Instance.Lives; }
		set
		{
			LivesSystem.Instance.Lives = value; 
			OnPropertyChanged("Lives");
		}
	}

	[Category("General")]
	public int Coins
	{
		get { return ToscanaBlackboard.Instance.savegame.coins; }
		set
		{
			ToscanaBlackboard.Instance.savegame.coins = value;
			OnPropertyChanged("Coins");
		}
	}

	[Category("Tweaks")]
	public string LatestDownloadedFile
	{
		get
		{
			return TweaksSystem.Instance.CurrentConfigName;
		}
	}

	[Category("Tweaks")]
	public float SecondsBetweenTweaksSync
	{
		get
		{
			return TweaksSystem.Instance.SecondsBetweenTweaksSync;
		}
		set
		{
			TweaksSystem.Instance.SecondsBetweenTweaksSync = value;
		}
	}

	[Category("Tweaks")]
	public string ForcedTweaksFile
	{
		get
		{
			return forcedTweaksFile;
		}
		set
		{
			forcedTweaksFile = value;
		}
	}
	[Category("Tweaks")]
	public void DebugSync()
	{
		TweaksSystem.Instance.DebugSync(forcedTweaksFile);
	}

	[Category("Tweaks")]
	public void Sync()
	{
		// Sync passes null, while DebugSync passes forcedTweaksFile.
		TweaksSystem.Instance.Sync(null);
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NumberRangeAttribute : Attribute
	{
		public readonly double Max;
		public readonly double Min;

		public NumberRangeAttribute(double min, double max)
		{
			Min = min;
			Max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IncrementAttribute : Attribute
	{
		public readonly double Increment;

		public IncrementAttribute(double increment)
		{
			Increment = increment;
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class SortAttribute : Attribute
	{
		public readonly int SortPriority;

		public SortAttribute(int priority)
		{
			SortPriority = priority;
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class DisplayNameAttribute : Attribute
	{
		public readonly string Name;

		public DisplayNameAttribute(string name)
		{
			Name = name;
		}
	}
	
	/// <summary>
	/// Created once when the type is first used and shared by every caller.
	/// </summary>
	private static readonly SROptions _current = new SROptions();

	public static SROptions Current
	{
		get { return _current; }
	}

	
	public event SROptionsPropertyChanged PropertyChanged;

	public void OnPropertyChanged(string propertyName)
	{
		// Listeners receive only the sender and the property name, not the value.
		if (PropertyChanged != null)
		{
			PropertyChanged(this, propertyName);
		}
	}

}

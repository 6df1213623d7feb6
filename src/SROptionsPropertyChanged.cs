/// <summary>Raised by SROptions when one of its options changes, with the option's name.</summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

/// <summary>
/// Callback signatures for message box closing, option choice, and property changes.
/// </summary>
public delegate void MessageBoxClosed();
public delegate void MessageBoxOptionSelected(int optionIndex);
public delegate void PropertyChangedDelegate(string propertyName, object newValue);

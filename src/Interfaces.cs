/*
 * Contracts for objects that run an action and signal completion, or report property changes.
 */
using System;

public interface IActionable
{
    event Action<IActionable> ActionComplete;
    bool HasAction();
    void DoAction();
}
public interface IPropertyChangeNotifier
{
    event PropertyChangedDelegate PropertyChanged;
}

/*
 * Declares one method through which an object performs an action selected by an OptionType.
 */
using System;

public interface IActivable
{
	void Action(OptionType type);
}

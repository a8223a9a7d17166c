using System;

namespace Obmevel.PDF
{
	/// <summary>
	/// Represents an abstact action.
	/// </summary>
	internal abstract class Action : Object
    {
        /// <summary>
        /// Creates a new instance of the Action.
        /// </summary>
        protected Action() { }
    }
}

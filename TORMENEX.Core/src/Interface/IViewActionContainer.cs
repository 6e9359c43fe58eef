/*
 * Holds one settable parameterless Action that callers can assign or invoke.
 */
using System;

namespace TORMENEX.Core.Interface
{
    public interface IViewActionContainer
    {
        Action ViewAction { get; set; }
    }
}

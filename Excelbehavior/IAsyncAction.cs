/*
 * Contract for an operation started by Execute that reports its end by raising Completed.
 */
using System;

namespace Excelbehavior
{
    public interface IAsyncAction
    {
        void Execute();

        event EventHandler Completed;
    }
}

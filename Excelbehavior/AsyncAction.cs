/*
 * Runs a sequence of asynchronous actions one after another. AsyncAction supplies a Completed
 * event, with lock-free add and remove, that subclasses raise through OnCompleted.
 * AsyncActionRunner pulls actions from an enumerator one at a time, subscribes to each one's
 * Completed so that it re-enters Execute, and raises its own Completed once the enumerator is
 * exhausted. TestAsyncActionRunner chains two actions that finish at once and prints a line when
 * all of them are done.
 */
using System;
using System.Collections.Generic;

namespace Excelbehavior
{
   public abstract class AsyncAction : IAsyncAction
   {
	   public abstract void Execute();

	    private EventHandler _completed;
	    public event EventHandler Completed
	    {
		    add
		    {
			    // Lock-free add: read the current delegate, build the combined one, and store it
			    // only if the field still holds what was read. If another thread changed the field
			    // in between, CompareExchange returns the newer value and the loop retries with
			    // it.
			    EventHandler snapshot = _completed;
			    EventHandler expected;
			    do
			    {
				    expected = snapshot;
				    EventHandler newHandler = (EventHandler) Delegate.Combine(expected, value);
				    snapshot = System.Threading.Interlocked.CompareExchange(ref _completed, newHandler, expected);
			    }
			    while (snapshot != expected);
		    }
		    remove
		    {
			    // This is the same retry loop as add, but it removes the handler instead.
			    // Delegate.Remove returns the list unchanged when value is not in it.
			    EventHandler snapshot = _completed;
			    EventHandler expected;
			    do
			    {
				    expected = snapshot;
				    EventHandler newHandler = (EventHandler)Delegate.Remove(expected, value);
				    snapshot = System.Threading.Interlocked.CompareExchange(ref _completed, newHandler, expected);	
			    }
			    while (snapshot != expected);
		    }


	    }
	    /// <summary>
	    /// Subclasses call this when their work finishes. With no subscribers it does nothing.
	    /// </summary>
	    protected void OnCompleted()
	    {
		    if (_completed != null)
		    {
			    _completed(this, EventArgs.Empty);
		    }
	    }

	    
   }

	public class AsyncActionRunner : AsyncAction
	{
		readonly IEnumerator<IAsyncAction> _enumerator;
		public AsyncActionRunner(IEnumerator<IAsyncAction> enumerator)
		{
			_enumerator = enumerator;
		}
		public override void Execute()
		{
			// Each call advances the enumerator by one step. The next action starts only when the
			// previous one raises Completed.
			if (_enumerator.MoveNext())
			{
				IAsyncAction asyncAction = _enumerator.Current;
				// The handler must be subscribed before Execute. An action that completes
				// synchronously, like SampleAsyncAction, raises Completed inside its own Execute,
				// so the chain recurses one level per action.
				asyncAction.Completed += (c, e) => Execute();
				_enumerator.Current.Execute();
			}
			else
			{
				OnCompleted();
			}
		}
	}

	public class SampleAsyncAction : AsyncAction
	{
		/// <summary>
		/// This action completes immediately, so the runner moves on within the same call stack.
		/// </summary>
		public override void Execute()
		{
			OnCompleted();
		}
	}
	public class TestAsyncActionRunner
	{
		public IEnumerator<IAsyncAction> PrepareAsyncTasks()
		{
			yield return new SampleAsyncAction();
			yield return new SampleAsyncAction();
		}

		public void RunAllAsyncTasks()
		{
			IEnumerator<IAsyncAction> enumerator = PrepareAsyncTasks();
			AsyncActionRunner runner=new AsyncActionRunner(enumerator);
			// The handler is subscribed before Execute because, with synchronous actions, the
			// whole chain finishes inside runner.Execute().
			runner.Completed += (c, e) => Console.WriteLine("All Async task done!");
			runner.Execute();
		}

	}
}

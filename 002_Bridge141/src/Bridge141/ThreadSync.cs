using System;
using System.Text;
using System.Threading;

/// <summary>
/// Runs the interpreter for one ThreadMap on its own STA thread.
/// </summary>
public class ThreadSync
{
  unsafe public sTelsalinInterfaces* _sdyalog;
  unsafe public ThreadMap* _map;
  public Thread _thread;

  unsafe public void StartSync()
  {
    // Set on the new thread itself, so AppTid identifies the thread that runs the interpreter.
    this._map->AppThunks=AppDomainThunksImplementation.Thunks;   // Pass the thunks to the APL interpretter

    uint tid=Module1.GetCurrentThreadId();

    this._map->AppTid=tid;

    try
      {
	Module1.ve(this._sdyalog,this._map,null,null);
      }
    catch(Exception e)
      {
	// An abort is treated as a normal shutdown. Any other exception propagates.
	if (TelsalinNet.Utils.IsThreadAbortException(e)) {
	  // allow exit
	} else {
	  throw e;
	}
      }

    // if we reach here then Telsalin has terminated
  }

  unsafe public ThreadSync(sTelsalinInterfaces* sdyalog,ThreadMap* map)
  {
    this._sdyalog=sdyalog;
    this._map=map;

    StringBuilder name=new StringBuilder();

    name.AppendFormat("TelsalinSyncThread:Name={0}:Id={1:G}:Tid={2:G}",AppDomain.CurrentDomain.FriendlyName,AppDomain.CurrentDomain.Id,map->AppTid);

    this._thread=new Thread(this.StartSync);

    // Apartment state has to be set before Start, or it cannot be changed.
    this._thread.SetApartmentState(ApartmentState.STA);
    this._thread.Name=name.ToString();
    this._thread.Start();
  }

  public int Running(Thread thread)
    {
      switch(thread.ThreadState)
	{
	case ThreadState.Stopped:
	case ThreadState.Aborted:
	  return 0;  // This thread has died
	default:
	  return 1;  // We think it is still working
	}
    }

  unsafe public void ReleaseMap(bool del)
  {
    if (del) {
      uint hLatentExpr = (uint) (this._map->hLatentExpr);
      if (0U != hLatentExpr) {
	Module1.DestroyHandle(hLatentExpr);
	this._map->hLatentExpr = 0;
      }
    }
    // Signals the callback semaphore once so that anything waiting on it wakes up.
    Module1.ReleaseSemaphore(this._map->hCallbackSem,1,0); // In case it is busy
  }

  unsafe public int Abort(bool del)
  {

    // An idle thread is released without being aborted.
    if(this._map->Type == (int)ATOM_TYPES.Z)
      {
	// This thread is now idle. Just set up the release and return
	this.ReleaseMap(del);
	return 1;
      }

    // Kill the APL thread

    switch(_thread.ThreadState)
      {
      case ThreadState.Stopped:
      case ThreadState.Aborted:
	break;
      default:
	_thread.Abort();
	break;
      }

    this.ReleaseMap(del);

    // Now we need to wait stupidly long until the thread actually aborts
    // This is needed to ensure that the CLRHOST doesn't get torn down

    int i=1;

    do {
      // AbortRequested is masked off so that a thread which has stopped but still carries that
      // flag counts as dead.
      ThreadState state=_thread.ThreadState & ~ThreadState.AbortRequested;
      if (state == ThreadState.Stopped || state == ThreadState.Aborted)
	break;  // This thread has died

      // Polls every 20 ms for at most 199 rounds, about 4 seconds.
      Module1.Sleep(20);

      // Every 100th round, if PostThreadMessageW to AppTid fails with 0, waiting stops early.
      if ((i % 100 == 0) && (0 == Module1.PostThreadMessageW(this._map->AppTid,0U,0U,0))) { // Check if thread is there
	  break;
      }

      ++i;

    } while (i<200);	    

    // Returns 1 only when the thread is confirmed stopped or aborted.
    switch(_thread.ThreadState & ~ThreadState.AbortRequested)
      {
      case ThreadState.Stopped:
      case ThreadState.Aborted:
	return 1;  // This thread has died
      default:
	return 0;  // Thread not dead
      }

  }

}

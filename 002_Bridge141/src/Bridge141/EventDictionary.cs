/*
 * Keeps a shared registry of event bindings. Each binding is keyed by interface pointer, source
 * object, event name and server number, and holds its delegate. Add appends to a static list that
 * is created on first use, and Find returns the first match in insertion order, so duplicates are
 * allowed but only the earliest is found. Compact drops entries whose weakly held source has been
 * collected.
 */
using System;
using System.Collections.Generic;

class EventDictionary
{
  /// <summary>
  /// Held weakly so the registry does not keep the event source alive; Target becomes null once the
  /// source is collected.
  /// </summary>
  internal WeakReference src;
  internal string name;
  unsafe internal sTelsalinInterfaces* sdyalog;
  internal Delegate del;
  internal int server;
  static internal List<EventDictionary> all;

  public static unsafe EventDictionary Add(sTelsalinInterfaces* _sdyalog, object _src, string _name, Delegate _del, int _server)
  {
    EventDictionary entry = new EventDictionary();
    entry.sdyalog = _sdyalog;
    entry.src = new WeakReference(_src);
    entry.name = _name;
    entry.del = _del;
    entry.server = _server;
    if (all == null) {
      all = new List<EventDictionary>(10);
    }
    all.Add(entry);
    return entry;
  }

  public static unsafe EventDictionary Find(sTelsalinInterfaces* _sdyalog, object _src, string _name, int _server)
  {
    EventDictionary dict = null;
    if (all != null) {
      foreach (EventDictionary e in all) 
	  {
	    // Sources are matched by identity, not Equals, so an entry whose source was collected only
	    // matches a null _src.
	    if (e.sdyalog == _sdyalog 
		&& e.name == _name
		&& e.server == _server
		&& Object.ReferenceEquals(_src, e.src.Target)) 
	      {
		// We found it.
		dict = e;
		break;
	      }
	  }
    }
    return dict;
  }

  public static unsafe EventDictionary Remove(sTelsalinInterfaces* _sdyalog, object _src, string _name, int _server)
  {
    EventDictionary dict = Find(_sdyalog, _src, _name, _server);
    if (dict != null) 
      {
	all.Remove(dict);
      }
    return dict;
  }

  public static EventDictionary Remove(EventDictionary item)
  {
    if (item != null) 
      {
	all.Remove(item);
      }
    return item;
  }

  private static bool object_gone(EventDictionary e)
  {
    return e.src.Target == null;
  }

  internal static void Compact()
  {
    if (all != null)
      all.RemoveAll(object_gone);
  }
}

using System;
using System.Collections;

//
//  Events: APL functions as handlers of .NET events (job 9).
//
static unsafe partial class Module1 {
    const string EventsIssue = "issue 7: Events: APL functions as handlers of .NET events";

    public static int _SetEventHandler(sTelsalinInterfaces* sdyalog, Type t, object o, int idx, Hashtable events, int inst, int cls, char* name, char* fn, int server) { throw new NotImplementedException(EventsIssue); }
    public static int _SetEventHandlerWeak(sTelsalinInterfaces* sdyalog, Type t, object o, int idx, Hashtable events, ulong space, ulong classdef, char* name, char* fn) { throw new NotImplementedException(EventsIssue); }
    public static int _GetEventHandler(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, char* name) { throw new NotImplementedException(EventsIssue); }
    public static void _RemoveAllEvents(object o, Hashtable events) { throw new NotImplementedException(EventsIssue); }
    public static int _RaiseEvent(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args) { throw new NotImplementedException(EventsIssue); }
    public static int _GetEventArgs(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args, tagGCHANDLE** iargs, tagGCHANDLE** imethod) { throw new NotImplementedException(EventsIssue); }
}

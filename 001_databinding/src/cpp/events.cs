using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

//
//  Events: APL functions as handlers of .NET events. A handler is a
//  delegate of the event's own type that runs the APL function with the
//  event's arguments and hands its result back.
//
static unsafe partial class Module1 {
    class EventCall {
        public IntPtr sdyalog;
        public string fn;
        /// <summary>
        /// This field is left null for a weak handler, so the delegate does not keep the object
        /// alive.
        /// </summary>
        public object source;   // a strong handler keeps its source alive

        public object Call(object[] args) {
            return RunAplFunction((sTelsalinInterfaces*)sdyalog, fn, args);
        }
    }

    public static object ResultAs(object r, Type t) {
        object v;
        // If the conversion fails, the raw APL result is returned, and a later cast to the
        // delegate's return type may throw.
        return ConvertArg(r, t, out v) ? v : r;
    }

    static Delegate MakeHandler(Type type, EventCall call) {
        MethodInfo invoke = type.GetMethod("Invoke");
        List<ParameterExpression> ps = new List<ParameterExpression>();
        foreach (ParameterInfo p in invoke.GetParameters()) ps.Add(Expression.Parameter(p.ParameterType, p.Name));
        // Each event argument is boxed into one object array, in parameter order.
        Expression body = Expression.Call(Expression.Constant(call), typeof(EventCall).GetMethod("Call"), Expression.NewArrayInit(typeof(object), ps.ConvertAll(p => (Expression)Expression.Convert(p, typeof(object)))));
        if (!TelsalinNet.Utils.IsVoid(invoke.ReturnType))
            body = Expression.Convert(Expression.Call(typeof(Module1).GetMethod("ResultAs"), body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
        return Expression.Lambda(type, body, ps).Compile();
    }

    static void Detach(EventDictionary e) {
        // If the source has already been collected, there is nothing to detach.
        object src = e.src.Target;
        EventInfo ei = null == src ? null : src.GetType().GetEvent(e.name);
        if (null != ei) ei.RemoveEventHandler(src, e.del);
    }

    //
    //  SetHandler - the APL function fn (none: detach) as the handler of the
    //  object's event, in place of the one the bridge set before; answers
    //  whether the event exists.
    //
    static int SetHandler(sTelsalinInterfaces* sdyalog, Type t, object o, Hashtable events, string name, string fn, int server, bool weak) {
        EventInfo ei = t.GetEvent(name);
        if (null == ei) return 0;
        // The bridge's earlier handler is removed before the new one is added, so there is at most
        // one per object, event name and server.
        EventDictionary old = EventDictionary.Remove(sdyalog, o, name, server);
        if (null != old) Detach(old);
        if (null != events) events.Remove(name);
        // A null or empty fn only detaches, and still reports that the event exists.
        if (string.IsNullOrEmpty(fn)) return 1;
        EventCall call = new EventCall { sdyalog = (IntPtr)sdyalog, fn = fn, source = weak ? null : o };
        Delegate d = MakeHandler(ei.EventHandlerType, call);
        ei.AddEventHandler(o, d);
        EventDictionary.Add(sdyalog, o, name, d, server);
        if (null != events) events[name] = fn;
        return 1;
    }

    public static int _SetEventHandler(sTelsalinInterfaces* sdyalog, Type t, object o, int idx, Hashtable events, int inst, int cls, char* name, char* fn, int server) {
        return SetHandler(sdyalog, t, o, events, new string(name), null == fn ? null : new string(fn), server, false);
    }

    public static int _SetEventHandlerWeak(sTelsalinInterfaces* sdyalog, Type t, object o, int idx, Hashtable events, ulong space, ulong classdef, char* name, char* fn) {
        return SetHandler(sdyalog, t, o, events, new string(name), null == fn ? null : new string(fn), 0, true);
    }

    //
    //  _GetEventHandler - whether an APL function handles the event (which one:
    //  the events table holds it under the event's name).
    //
    public static int _GetEventHandler(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, char* name) {
        Hashtable h = GetSavedObject(events) as Hashtable;
        return null != h && h.ContainsKey(new string(name)) ? 1 : 0;
    }

    public static void _RemoveAllEvents(object o, Hashtable events) {
        if (null != EventDictionary.all)
            foreach (EventDictionary e in EventDictionary.all.FindAll(e => object.ReferenceEquals(o, e.src.Target))) {
                Detach(e);
                EventDictionary.Remove(e);
            }
        if (null != events) events.Clear();
    }

    //
    //  _RaiseEvent - invokes the event's delegate field (as the bridge emits
    //  events, and C# field-like events are) with the arguments.
    //
    public static int _RaiseEvent(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args) {
        object o = GetSavedObject(handle);
        FieldInfo f = o.GetType().GetField(new string(name), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Delegate d = null == f ? null : f.GetValue(o) as Delegate;
        object[] c;
        // Returns 0 when there is no such field, when it holds no delegate because there are no
        // subscribers, or when the arguments do not fit Invoke.
        if (null == d || !Fits(d.GetType().GetMethod("Invoke"), ArgsOf(sdyalog, args), out c)) return 0;
        d.DynamicInvoke(c);
        return 1;
    }

    public static int _GetEventArgs(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args, tagGCHANDLE** iargs, tagGCHANDLE** imethod) {
        object o = GetSavedObject(handle);
        // o may itself be a Type, whose own events are searched.
        EventInfo ei = (o as Type ?? o.GetType()).GetEvent(new string(name));
        if (null == ei) return 0;
        MethodInfo invoke = ei.EventHandlerType.GetMethod("Invoke");
        List<Type> types = new List<Type>();
        foreach (ParameterInfo p in invoke.GetParameters()) types.Add(p.ParameterType);
        *iargs = SaveObject(types.ToArray());
        *imethod = SaveObject(invoke);
        // Answers the delegate's parameter count; both handles are set only when the event exists.
        return types.Count;
    }
}

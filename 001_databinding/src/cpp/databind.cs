using System;
using System.Reflection;
using System.Reflection.Emit;
using Telsalin.Data;

//
//  Data binding of APL arrays. The DATA_HANDLER_INFO and
//  DATA_HANDLER_UPDATE blocks are read by the offsets of the stand-in's table.
//
static unsafe partial class Module1 {
    static int boundTypes;

    //
    //  BoundType - a class derived from baseType with a property per name,
    //  read with its GetItem(col, name, type) and written with SetItem(col,
    //  name, value); MyProperties answers the names.
    //
    static Type BoundType(AssemblyBuilder ab, Type baseType, string[] names) {
        // GetDynamicModule answers null until a module named "bound" exists, so each assembly gets
        // that module once and every later bound type reuses it.
        ModuleBuilder mb = ab.GetDynamicModule("bound") ?? ab.DefineDynamicModule("bound");
        // The shared counter keeps type names unique within the module, e.g. DataBoundNamespace_1
        // and then DataBoundNamespace_2, because a repeated name cannot be defined twice.
        TypeBuilder tb = mb.DefineType(baseType.Name + "_" + (++boundTypes), TypeAttributes.Public, baseType);
        FieldBuilder props = tb.DefineField("Props", typeof(TelsalinRowPropertyDescriptor), FieldAttributes.Public | FieldAttributes.Static);
        // Without NewSlot, this overrides a virtual MyProperties with the same signature in the
        // base class, so base code sees the emitted descriptor.
        MethodBuilder my = tb.DefineMethod("MyProperties", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(TelsalinRowPropertyDescriptor), Type.EmptyTypes);
        ILGenerator il = my.GetILGenerator();
        il.Emit(OpCodes.Ldsfld, props);
        il.Emit(OpCodes.Ret);
        BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        Type owner = baseType;
        while (null == owner.GetMethod("GetItem", bf)) owner = owner.BaseType;
        // SetItem is taken from that same class.
        MethodInfo get = owner.GetMethod("GetItem", bf), set = owner.GetMethod("SetItem", bf);
        for (int col = 0; col < names.Length; ++col) {
            PropertyBuilder pb = tb.DefineProperty(names[col], PropertyAttributes.None, typeof(object), Type.EmptyTypes);
            MethodBuilder g = tb.DefineMethod("get_" + names[col], MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(object), Type.EmptyTypes);
            il = g.GetILGenerator();
            // Builds the call GetItem(this, col, name, typeof(object)).
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldc_I4, col);
            il.Emit(OpCodes.Ldstr, names[col]);
            il.Emit(OpCodes.Ldtoken, typeof(object));
            il.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"));
            il.Emit(OpCodes.Call, get);
            il.Emit(OpCodes.Ret);
            MethodBuilder s = tb.DefineMethod("set_" + names[col], MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(void), new Type[] { typeof(object) });
            il = s.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldc_I4, col);
            il.Emit(OpCodes.Ldstr, names[col]);
            // Argument 0 is this, so argument 1 is the value being set.
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, set);
            il.Emit(OpCodes.Ret);
            pb.SetGetMethod(g);
            pb.SetSetMethod(s);
        }
        Type t = tb.CreateType();
        // Props can only be assigned on the created type; every property is typed object.
        t.GetField("Props").SetValue(null, new TelsalinRowPropertyDescriptor { _prop_names = names, _prop_types = Array.ConvertAll(names, n => typeof(object)) });
        return t;
    }

    //
    //  _NewDataBoundHandler - kind (+0) 0: a vector, a DataBoundListHandler;
    //  1: a namespace, a DataBoundNamespace with a property per name (+48);
    //  2: a table, a TelsalinCollection of rows with a property per column,
    //  nested in the parent (+20) when one is given. Its handle into +12.
    //
    public static int _NewDataBoundHandler(sTelsalinInterfaces* sdyalog, DATA_HANDLER_INFO* info) {
        byte* b = (byte*)info;
        int kind = *(int*)b;
        DataBoundHandler h;
        if (0 == kind) {
            h = new DataBoundListHandler();
            // The string at +76 is read in place up to its terminating null.
            h.HandlerInit(sdyalog, (tagGCHANDLE*)*(int*)(b + 20), *(int*)(b + 4), *(int*)(b + 8), *(int*)(b + 28), *(int*)(b + 32), new string((char*)(b + 76)));
        } else {
            // The names must be a vector of strings, or the cast throws.
            string[] names = Array.ConvertAll((object[])PockToObject(sdyalog, *(Pocket**)(b + 48)), n => (string)n);
            Type t = 1 == kind
                ? BoundType(TelsalinDatabindAssembly.GetNSAssembly(), typeof(DataBoundNamespace), names)
                : typeof(TelsalinCollection<>).MakeGenericType(BoundType(TelsalinDatabindAssembly.GetRowAssembly(), typeof(TelsalinDataObservableRow), names));
            ITelsalinCollection c = (ITelsalinCollection)Activator.CreateInstance(t);
            c.Init(sdyalog, info);
            // If +20 is not a saved collection, "as" yields null and the table gets no parent.
            if (2 == kind) c.SetParentCollection(GetSavedObject((tagGCHANDLE*)*(int*)(b + 20)) as ITelsalinCollection);
            h = c.GetHandler();
        }
        *(int*)(b + 12) = (int)SaveObject(h);
        return 1;
    }

    //
    //  _DataBoundSendChanged - the APL data changed: +0 the new count (-1 the
    //  same), +8 the changed indices (int[], null: all), +16 the name.
    //
    public static int _DataBoundSendChanged(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handler, DATA_HANDLER_UPDATE* info) {
        byte* b = (byte*)info;
        DataBoundHandler h = (DataBoundHandler)GetSavedObject(handler);
        int count = *(int*)b;
        string name = null == *(char**)(b + 16) ? null : new string(*(char**)(b + 16));
        // Only when ManyChanged declines does this fall back to an optional new count and one
        // OnChanged with index -1.
        if (!h.ManyChanged(count, (int[])PockToObject(sdyalog, *(Pocket**)(b + 8)), name)) {
            if (count >= 0) h.SetCount(count);
            h.OnChanged(-1, name);
        }
        return 1;
    }
}

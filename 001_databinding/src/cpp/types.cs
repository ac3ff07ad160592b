using System;
using System.Reflection;

//
//  Assemblies, types and namespaces (job 3).
//
static unsafe partial class Module1 {
    const string TypesIssue = "issue 3: Assemblies, types and namespaces";

    public static int _LoadAssembly(sTelsalinInterfaces* sdyalog, char* file, int read, char* ebuf, ulong elen) { throw new NotImplementedException(TypesIssue); }
    public static tagGCHANDLE* _LoadAssemblies(sTelsalinInterfaces* sdyalog, tagGCHANDLE* domain, tagGCHANDLE* ac, char* names) { throw new NotImplementedException(TypesIssue); }
    public static Type _IsType(tagGCHANDLE* ac, char* cp) { throw new NotImplementedException(TypesIssue); }
    public static bool _IsNamespace(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name) { throw new NotImplementedException(TypesIssue); }
    public static int _IsTypeOrNamespace(string list) { throw new NotImplementedException(TypesIssue); }
    public static tagGCHANDLE* _GetMyType(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ptype, tagGCHANDLE* ac, char* name) { throw new NotImplementedException(TypesIssue); }
    public static Pocket* _SenseSearch(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* quns, char* cp) { throw new NotImplementedException(TypesIssue); }
    public static int _ListAllMetaData(sTelsalinInterfaces* sdyalog) { throw new NotImplementedException(TypesIssue); }
    public static int _InstallMetaDataForType(sTelsalinInterfaces* sdyalog, string type) { throw new NotImplementedException(TypesIssue); }
}

public class AssemblyMetaDataCache {
    public AssemblyMetaDataCache(Assembly ass) { throw new NotImplementedException("issue 3: Assemblies, types and namespaces"); }
}

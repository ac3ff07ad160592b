/*
 * Holds the state for building an emitted assembly: its builders, name, flags and a cached version
 * table. It also stamps custom attributes onto that assembly. BuildAssemblyName runs first: it
 * names the assembly, loads the version table, applies any AssemblyVersionAttribute to the name
 * and attaches strong-name keys. The Add methods write through _AssemblyBuilder, so that builder
 * must be assigned before they run. Most bad input is reported with Module1.OutputStatusString and
 * skipped.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using TelsalinNet;

class TelsalinWorkspace
{ public AssemblyBuilder _AssemblyBuilder;
  public ModuleBuilder _ModuleBuilder;
  public TypeBuilder _LocalBridgeLoader;
  public AssemblyName _AssemblyName;
  public Hashtable _NamespaceDictionary;
  public string _File;
  unsafe public char* _src_file;
  public int _ptrs;
  public int _save;
  public int _flags;
  public int _had_error;
  public int _isolation;
  unsafe public sTelsalinInterfaces* sdyalog;
  /// <summary>
  /// One row per attribute: column 0 is the attribute type name and column 1 its string value.
  /// </summary>
  public string[,] _verInfo;


  //Add custom attributes to the assembly(s)
  public void AddTelsalinDebugAttribute(int debug)
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(TelsalinDebugAttribute).GetConstructor(new Type[] {typeof(int)}),
      new object[] {debug});
    
    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  public void AddIsolationAttribute(int isolation)
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(TelsalinIsolationAttribute).GetConstructor(new Type[] {typeof(int)}),
      new object[] { isolation });
    
    this._isolation = isolation;

    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  public void AddCommandLineAttribute(string cmdline)
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(TelsalinCommandLineAttribute).GetConstructor(new Type[] {typeof(string)}),
      new object[] {cmdline});
    
    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  public void AddPartiallyTrustedAttribute()
  {
    Type[] ConstructorTypes=TelsalinNet.Utils.EmptyTypeArray;

    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(System.Security.AllowPartiallyTrustedCallersAttribute).GetConstructor(ConstructorTypes),
      TelsalinNet.Utils.EmptyObjectArray);

    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  unsafe public void AddStringAttribute(Type t, object[] args)
  {
    // The constructor signature comes from the runtime types of args, so one string argument looks
    // up a constructor that takes one string.
    Type[] ConstructorTypes=new Type[1];
    for(int i=0;i<args.Length;++i)
      {
	ConstructorTypes[i]=args[i].GetType();
      }

    ConstructorInfo ctor = t.GetConstructor(ConstructorTypes);
    if(null==ctor)
      {
	Module1.OutputStatusString(sdyalog,0,("Could not find a constructor for CustomAttribute \"" + t.Name + "\" that accepts a single string parameter.\nCustom attributes that require different constructor parameters should be specified in the assembly's APL code rather than the Version Information Dialog.\nThis attribute has been omitted."),4);
      }
    else
      {
	CustomAttributeBuilder ca = new CustomAttributeBuilder(ctor,args);
	this._AssemblyBuilder.SetCustomAttribute(ca);
      }
  }

  public void AddAssemblyKeyFileAttribute(string keyName)
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(AssemblyKeyFileAttribute).GetConstructor(new Type[] {typeof(string)}),
      new object[] {keyName});
    
    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  public void AddDelaySignAttribute()
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(AssemblyDelaySignAttribute).GetConstructor(new Type[] {typeof(bool)}),
      new object[] {true});
    
    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  unsafe public void AddVersionAttributes()
  {
    // Length counts both columns, so halving it gives the row count; three rows give a Length of 6
    // and three passes.
    for(uint i=0; i<(uint)(this._verInfo.Length/2); ++i)
      {
	string att=this._verInfo[i,0];
	string val=this._verInfo[i,1];
	Type type=Type.GetType(att);

	if(null==type) 
	  {
	    // The type was not found in the current assembly
	    // Assume that the type is one of the standard System.Reflection attributes
	    type = Type.GetType("System.Reflection." + att);
	    if( null==type)
	      {
		// The type was not found in any assembly
		Module1.OutputStatusString(sdyalog,0,("CustomAttribute type \"" + att + "\" could not be found in any of the referenced assemblies. Omitted."),4);
		continue;
	      }
	  }

	this.AddStringAttribute(type,new object[]{val});
      }
    // Runs after every attribute is set, so the version resource is generated from the attributes
    // just applied.
    this._AssemblyBuilder.DefineVersionInfoResource();
  }

  unsafe public void BuildVersionInfoCache(tagDYALOGWORKSPACEINFO* info)
  {
    this._verInfo =(string[,]) Module1.PockToObject(sdyalog,info->VerInfoVal);
  }

  unsafe public void AddAssemblyNameVersion()
   {
     string[,] verInfo=this._verInfo;

     if (verInfo != null)
       {
	 for(uint loopCounter=0; loopCounter<(uint)(verInfo.Length/2); ++loopCounter)
	   {
	     string att=verInfo[loopCounter,0];
	     string val=verInfo[loopCounter,1];

	     // The match ignores case, and the break below means only the first such row is used.
	     if(0==string.Compare("AssemblyVersionAttribute",att,true))
	       {
		 try
		   {
		     // val may be null, causing the constructor
		     // to throw an argument exception
#pragma warning disable 0168
		     this._AssemblyName.Version= new Version(val);
#pragma warning restore 0168
	           }
		
		 catch(Exception reason)
		   {
		     verInfo[loopCounter,1]="0.0.0.0";

		     string msg=("Invalid AssemblyVersionAttribute \"" + val + "\": ");
		     msg += (reason.Message + "\n");
		     msg += @"Version set to ""0.0.0.0""";
		     Module1.OutputStatusString(sdyalog,0,msg,4);

		   }
		 break;
	       }
	
	   }
       }
   }

  unsafe public void AttachStrongNameKeyInfo(tagDYALOGWORKSPACEINFO* info)
  {
    string keyPath = info->KeyFile == null ? null : new string (info->KeyFile);

    // Nothing is signed unless bit 64 of _flags is set and a key file path was given.
    if (0 == (_flags & 64) || keyPath == null)
      return;

    using (FileStream key = File.OpenRead(keyPath)) 
      {
	byte[] kb = new byte[key.Length];
	key.Read(kb, 0, (int)key.Length);
	key.Close();

	StrongNameKeyPair kp = new StrongNameKeyPair(kb);
	// Reading PublicKey makes the pair parse the bytes. An ArgumentException sets kp to null, and
	// the raw bytes are then used as a public key alone.
	try
	  {
#pragma warning disable 0168
	    byte[] pub = kp.PublicKey;
#pragma warning restore 0168
	  }
	catch(ArgumentException)
	  { kp = null; } // Additional error checking is in the constructor for StrongNameKeyPair

	// With bit 128 set, only a public key is attached, taken from the pair or from the raw file
	// bytes. Otherwise a full pair is required, and its absence throws.
	if (0 != (_flags & 128))
	  {
	    if (kp != null)
	      _AssemblyName.SetPublicKey(kp.PublicKey);
	    else
	      _AssemblyName.SetPublicKey(kb);
	  }
	else if (kp != null)
	  _AssemblyName.KeyPair = kp;
	else
	  throw new ArgumentException("Strong name key file is missing the private key needed for signing", keyPath);

      }
  }

  unsafe public void BuildAssemblyName(string Name,tagDYALOGWORKSPACEINFO* info)
  {
    this._AssemblyName=new AssemblyName();

    this._AssemblyName.Name=Name;

    // Loaded before AddAssemblyNameVersion, which reads this cache.
    this._verInfo =(string[,]) Module1.PockToObject(sdyalog,info->VerInfoVal);

    this.AddAssemblyNameVersion(); // That AssemblyVersionAttribute

    this.AttachStrongNameKeyInfo(info);

  }

  public static void AddWorkspaceAttribute(AssemblyBuilder ass,byte[] ws)
  {
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
							   typeof(BinaryAttribute).GetConstructor(new Type[] { typeof(byte[]) }),
							   new object[] {ws});

    ass.SetCustomAttribute(ca);
  }

  unsafe public void AddSourceFileAttribute(char* file)
  {
    // Null or empty paths are ignored. Once a source file is recorded, later calls return early,
    // so only the first non-empty path becomes an attribute.
    if(file == null || *file == 0 )
      return;

    if  (null != _src_file )
      return;

    _src_file = file;
    CustomAttributeBuilder ca = new CustomAttributeBuilder(
      typeof(TelsalinSourceFileAttribute).GetConstructor(new Type[] {typeof(string)}),
      new object[] {new string (_src_file)});
    
    this._AssemblyBuilder.SetCustomAttribute(ca);
  }

  unsafe public void AddWorkspaceResource(char* wsid)
  {
    // The whole workspace file is read into one byte array and embedded as a BinaryAttribute.
    Stream file = File.Open(new string(wsid), FileMode.Open, FileAccess.Read);
    int length = (int)file.Length;
    byte[] ws = new byte[length];
    file.Read(ws, 0, length);
    AddWorkspaceAttribute(this._AssemblyBuilder, ws);
    file.Close();
  }
}

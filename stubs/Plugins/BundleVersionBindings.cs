// Stand-in for the bundle version plug-in: the version of the built game assembly ("1.0.0" if it is not loaded).
using System;
using System.Reflection;

public static class BundleVersionBindings
{
	public static string BundleVersion
	{
		get
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				AssemblyName name = a.GetName();
				if (name.Name == "Assembly-CSharp" && name.Version != null)
					return name.Version.ToString(3);
			}
			return "1.0.0";
		}
	}
}

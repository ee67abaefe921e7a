/*
 * Maps between device classes and numeric type codes by reflection over the TypeCodeAttribute on
 * Base-derived classes in the executing assembly. The enum overload casts to byte and defers to
 * the byte overload, while GetTypeCode reads the code back from an instance.
 */
using System;
using System.Linq;



namespace TELVENIA.Device {
partial class Base
    {
    public static Type FindTypeByTypeCode(QuaraTro.SystemDefs.TELVENIA.TypeCodes.Central typeCode)
    {
      return FindTypeByTypeCode((byte)typeCode);
    }
    public static Type FindTypeByTypeCode(byte typeCode)
    {
      Type   baseType = typeof(Base);
      // Returns the first matching derived class; First throws InvalidOperationException when no
      // class lists the code.
      return (from t in System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
              where (baseType.IsAssignableFrom(t)) && (t != baseType)
              let attrs = t.GetCustomAttributes(typeof(TypeCodeAttribute),true)
              from tca in attrs
              where ((TypeCodeAttribute)tca).Codes.Contains(typeCode)
              select t).First();
    }
    public QuaraTro.SystemDefs.TELVENIA.TypeCodes.Central GetTypeCode()
    {
      var   type = GetType();
      var   attrs = type.GetCustomAttributes(typeof(TypeCodeAttribute),true);
      if(attrs.Length > 0)
        {
        // Only the first attribute's first code is reported, even if a class lists several.
        return (QuaraTro.SystemDefs.TELVENIA.TypeCodes.Central)((TypeCodeAttribute)attrs[0]).Codes[0];
        }
      throw new ApplicationException(Strings.ErrorDeviceHasNoTypeCode);
    }
    }
}

// Part of the stand-in for the assist engine "dialogtools.DpConnector.1" (see DpConnector.cs): its COM dispatch face.
// The code calls the engine's members as dispatch property gets (Type.InvokeMember with BindingFlags.GetProperty, out
// parameters written back into the argument array), which a COM object's IDispatch answers for methods; on a managed
// object that finds properties only. So the engine is handed out as an instance of a type made here at run time: it
// derives from the engine's class and has, for each of its methods that returns a value, a property with the method's
// name and parameters whose getter calls the method. Methods without a value stay methods (BindingFlags.InvokeMethod).
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace dialogtools
{
    static class DispatchFace
    {
        public static object Create(Type engine)
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(engine.Name + "Dispatch"), AssemblyBuilderAccess.Run);
            var type = assembly.DefineDynamicModule(engine.Name + "Dispatch")
                .DefineType(engine.FullName + "Dispatch", TypeAttributes.Public | TypeAttributes.Class, engine);
            var methods = engine.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.ReturnType != typeof(void) && !m.IsSpecialName);
            foreach (var method in methods)
            {
                var parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();
                var property = type.DefineProperty(method.Name, PropertyAttributes.None, method.ReturnType, parameters);
                var getter = type.DefineMethod("get_" + method.Name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                    method.ReturnType, parameters);
                var il = getter.GetILGenerator();
                for (short i = 0; i <= parameters.Length; i++)
                    il.Emit(OpCodes.Ldarg, i);
                il.Emit(OpCodes.Call, method);
                il.Emit(OpCodes.Ret);
                property.SetGetMethod(getter);
            }
            type.DefineDefaultConstructor(MethodAttributes.Public);
            return Activator.CreateInstance(type.CreateType());
        }
    }
}

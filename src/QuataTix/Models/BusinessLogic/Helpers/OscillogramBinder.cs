using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    /// <summary>
    /// Lets an oscillogram file (.bmo) name only the types an oscillogram is saved with, so a file
    /// from elsewhere can build no other object; any other type refuses the file.
    /// </summary>
    public class OscillogramBinder : SerializationBinder
    {
        private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
        {
            typeof(SyncOscillogramData), typeof(AsyncOscillogramData), typeof(TriggerData),
            typeof(DataPoint), typeof(DataPoint[]), typeof(DataPoint[][]),
            typeof(List<string>), typeof(List<int>), typeof(Dictionary<string, decimal>),
            typeof(KeyValuePair<string, decimal>), typeof(KeyValuePair<string, decimal>[]),
            // The comparer a Dictionary<string, decimal> is saved with.
            typeof(List<>).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1").MakeGenericType(typeof(string))
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !AllowedTypes.Contains(type))
                throw new SerializationException("Not an oscillogram type: " + typeName);
            return type;
        }
    }
}

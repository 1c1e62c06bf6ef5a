/*
 * Round-trips only Name through the engine serializer; Test is never written, and every
 * deserialization sets it to the fixed string "Testing" instead.
 */
using BraveTo.SunBurn.Framework.System.Serialization;
namespace Enchilada.Particles
{
    public class SerializationTest : IFullSerializable
    {
        string test;
        string name;
        public string Name { get { return name; } set { name = value; } }
        public string Test { get { return test; } set { test = value; } }
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.name, info, "Name");
        }

        public void SetObjectData(SerializationData info)
        {
            name = SerializationHelper.DeserializeField<string>(info, "Name");
            test = "Testing";
        }
    }
}

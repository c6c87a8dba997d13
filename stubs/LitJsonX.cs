// Stands in for LitJsonX, an outside library's JSON namespace: hands ToJson and ToObject on to the LitJson package.
namespace LitJsonX
{
    public static class JsonMapper
    {
        public static string ToJson(object obj) => LitJson.JsonMapper.ToJson(obj);
        public static T ToObject<T>(string json) => LitJson.JsonMapper.ToObject<T>(json);
    }
}

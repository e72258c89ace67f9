/*
 * Extension methods that turn any object into a JSON string and back, both handing the work to
 * LitJson's JsonMapper.
 */
using System.Text;

namespace Plugins.Json
{
    public static class JsonInterface
    {
        public static string SerializeObject<T>(this T toSerialize, bool indent=false, bool includeTypename=false)
        {
            StringBuilder sb = new StringBuilder();
            LitJson.JsonWriter jw = new LitJson.JsonWriter(sb);
            // The indent argument sets PrettyPrint; when it is false the JSON is written in
            // compact form.
            jw.PrettyPrint = indent;
            
            LitJson.JsonMapper.ToJson(toSerialize, jw);

            // The writer appended its output into sb, so sb now holds the finished JSON.
            return sb.ToString();
        }
        
        public static T DeserializeObject<T>(this string s)
        {
            return LitJson.JsonMapper.ToObject<T>(s);
        }
    }
}

/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Jallavik.Client.DatabaseAddinCommons.CPPConstants
{
    public class resource
    {
        public resource()
        {
        }
    }
}

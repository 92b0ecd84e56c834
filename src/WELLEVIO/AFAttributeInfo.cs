/*
 * Holds one attribute's name and value as a plain data pair.
 */
namespace WELLEVIO
{
    public class AFAttributeInfo
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}

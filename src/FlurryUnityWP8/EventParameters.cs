/*
 * Pairs a string name with a string value, set by the constructor and changeable afterward through
 * the two properties.
 */
namespace FlurryUnityWP8
{
    public class EventParameters
    {
        private string _name;
        private string _value;

        public string name 
        {
            get { return _name; }
            set { _name = value; }
        }
        public string value
        {
            get { return _value; }
            set { _value = value; }
        }

        public EventParameters(string name,string value)
        {
            // No argument is checked, so null or empty strings are stored as given.
            this.name = name;
            this.value = value;
        }
    }
}

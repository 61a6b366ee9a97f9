/*
 * Message object that carries a new culture from the sender to MessagingCenter subscribers.
 */
using System.Globalization;

namespace ZenleRio.ViewModels
{
    public class CultureChangedMessage
    {
        public CultureInfo NewCultureInfo { get; private set; }

        /// <summary>
        /// Turns a culture name into a CultureInfo; a name the platform does not recognize makes
        /// this throw.
        /// </summary>
        public CultureChangedMessage(string lngName) : this(new CultureInfo(lngName)) { }

        public CultureChangedMessage(CultureInfo newCultureInfo)
        {
            NewCultureInfo = newCultureInfo;
        }
    }
}

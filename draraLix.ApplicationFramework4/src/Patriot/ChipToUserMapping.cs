/*
 * A value pair of chip code and user id; the default value, with ChipCode null, counts as empty.
 */
namespace draraLix.ApplicationFramework4.Patriot {
    struct ChipToUserMapping {
        internal string ChipCode {
            get;
            set;
        }

        internal int UserId {
            get;
            set;
        }

        internal bool IsEmpty() {
            return ChipCode == null;
        }
    }
}

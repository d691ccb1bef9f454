// Part of the plain Android stand-in (Mono.Android): Android.Resource, the framework's own resource ids the app
// names (the device builds the framework layouts: one TextView with id Text1).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Text1 = 0x01000101;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 0x01000201;
            public const int SimpleSpinnerItem = 0x01000202;
            public const int SimpleSpinnerDropDownItem = 0x01000203;
        }

        public sealed class Drawable
        {
            public const int CheckboxOffBackground = 0x01000301;
            public const int CheckboxOnBackground = 0x01000302;
        }
    }
}

/*
 * Packs and unpacks Android measure specs, whose low 30 bits hold the size and whose top bits hold
 * the mode.
 */
using Android.Views;

namespace beltenix.Droid.Helpers.TabbedPage
{
    static class MeasureSpecFactory
    {
        public static int GetSize(int measureSpec)
        {
            return measureSpec & (1073741824 - 1); // 1 << 30 
        }

        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return size + (int)mode;
        }
    }
}

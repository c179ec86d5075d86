namespace SmartCancerWindows.Properties
{
    internal class Resources
    {
        /// <summary>
        /// The close button's image: a blank placeholder for the missing art.
        /// </summary>
        internal static System.Drawing.Bitmap del
        {
            get { return new System.Drawing.Bitmap(32, 32); }
        }
    }
}

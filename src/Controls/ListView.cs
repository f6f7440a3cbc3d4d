/*
 * Extends the Forms ListView with a Scrolled event that carries Begin or End. SendScrolled raises
 * it, and the parameterless constructor picks RecycleElement caching.
 */
namespace commerce.Controls
{
    public class ListView : Xamarin.Forms.ListView
    {
        public event System.EventHandler<commerce.Infrastructure.EventArgs<ListViewScrollDirection>> Scrolled;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void SendScrolled(ListViewScrollDirection e)
        {
            this.Scrolled?.Invoke(this, new Infrastructure.EventArgs<ListViewScrollDirection>(e));
        }

        public ListView() : base(Xamarin.Forms.ListViewCachingStrategy.RecycleElement)
        {

        }

        public ListView(Xamarin.Forms.ListViewCachingStrategy CachingStrategy) : base(CachingStrategy)
        {

        }

        public enum ListViewScrollDirection { Begin, End }
    }
}

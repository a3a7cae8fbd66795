namespace Renvetro.Data
{
    public class Link
    {
        public string Name { get; set; }
        public string URL { get; set; }
    }

    public class LinkPack
    { 
        public string Title { get; set; }
        public List<Link> Links { get; set; }

        public LinkPack()
        {
            Links = new List<Link>();
        }
    }
}

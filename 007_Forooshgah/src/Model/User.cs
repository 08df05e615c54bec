using Mercury.Framework;

namespace Forooshgah
{
    public class User : EntityObject
    {
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
    }
}

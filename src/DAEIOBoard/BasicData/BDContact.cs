/*
 * The logged-in user, filled by DABoard.Login from one contacts row.
 */
namespace DAEIOBoard.BasicData
{
    public class BDContact
    {
        public int ContactSys { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
    }
}

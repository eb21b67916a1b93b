/*
 * Carries an ERP login name and its password as plain strings.
 */
namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public class ErpUser
    {
        public string Login { get; set; }
        public string Pwd { get; set; }
    }
}

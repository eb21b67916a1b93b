/*
 * Product lines without explicit values, so they number from zero in order.
 */
namespace Ixriren.HumanResources.GotoPayroll.Entities.Enums
{
    public enum LinhaProdutos { lpEmpresarial, lpProfissional, lpStarter, lpEasy, lpExpress, lpPublic, lpEvolution };
}

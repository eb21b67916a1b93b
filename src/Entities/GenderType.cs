/*
 * Gender values without Display labels; Nenhum (0) differs from Indefinido (1).
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum GenderType {
        Nenhum = 0,
        Indefinido = 1,
        Feminino = 2,
        Masculino = 3
    }
}

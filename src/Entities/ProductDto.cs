/*
 * Describes one supported ERP product line and version, with the Type of the engine that handles
 * it.
 */
using System;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public class ProductDto
    {
        public string Linha { get; set; }
        public int Versao { get; set; }
        public string DescricaoVersao { get; set; }
        public Entities.Enums.LinhaProdutos LinhaProduto { get; set; }

        public Type Engine { get; set; }
    }
}

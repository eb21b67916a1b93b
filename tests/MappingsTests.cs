using Ixriren.HumanResources.GotoPayroll.Attributes;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Ixriren.HumanResources.GotoPayroll.Pages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Ixriren.HumanResources.GotoPayroll.Tests.CloudFixture;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>The Mappings page and the data preview over the sample data file.</summary>
    public class MappingsTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture cloud;

        public MappingsTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void ValidationReportsBlankMappingsAndTheCodesToCreate()
        {
            var context = cloud.WithDataFile();
            var notes = new List<string>();
            ProgressForm.ExecuteAsync(async (p, a) =>
            {
                await context.MappData.LoadMappingsAsync(context, null, a);
                await context.MappData.ValidateMappingsAsync(context, (s, e) => { if (!string.IsNullOrWhiteSpace(e.UserState as string)) notes.Add((string)e.UserState); }, a);
            }, cloud.Owner, "Mapeamentos");

            Assert.Contains(notes, n => n.Contains("'CAS - Casamento' não tem mapeamento"));
            Assert.Contains(notes, n => n.Contains("'PS2521 - Analista de sistemas' não existe no People."));
            Assert.DoesNotContain(notes, n => n.Contains("PS2511"));
        }

        [Fact]
        public void NextOnMappingsAppliesDepartmentsVacationTypesAndDimensions()
        {
            var context = cloud.WithDataFile();
            var page = cloud.Show(new Mappings(context, null));
            context.MappData.Departments.Single(d => d.From == "INF").To = "INF";
            context.Data.VacationsList[0].AbsenceType = "OUTRO";

            var notes = Answering((caption, text) => DialogResult.OK, () => Assert.True(page.CanGoNext()));

            Assert.Contains(notes, n => n.Contains("'CAS - Casamento' não tem mapeamento") && n.Contains("'PS2521 - Analista de sistemas' vai ser automaticamente criado"));
            Assert.Equal("INF", context.Data.ContractsList.Single(c => c.InnerEmployeeKey == "E002").Department);
            Assert.Equal("FER", context.Data.VacationsList[0].AbsenceType);
            Assert.Equal(new[] { "Produção", "Comercial", "Produção" }, context.Data.DimensionSets.Select(d => d.CentroCusto));
        }

        [Fact]
        public void AFixedAbsenceGoesOnToTheListsAfterIt()
        {
            var context = cloud.WithDataFile();
            var page = cloud.Show(new DataPreview(context, null));

            var said = Answering((caption, text) => caption == "Ausências" ? DialogResult.Yes
                : text.Contains("Ausências com contrato") ? DialogResult.Cancel
                : text.Contains("Dimensões com contrato") ? DialogResult.Cancel : DialogResult.OK,
                () => Assert.False(page.CanGoNext()));

            Assert.Equal(UnitEnumeration.Days, context.Data.AbsencesList[0].Unit);
            Assert.Contains(said, s => s.Contains("A Rua deverá ter"));
            Assert.Contains(said, s => s.Contains("Dimensões com contrato = E001-01: O valor 'CC01' não existe"));
            Assert.DoesNotContain(said, s => s.StartsWith("Importação"));
        }

        [Fact]
        public void FieldValidationReportsLengthsAndRequiredFields()
        {
            var context = cloud.WithDataFile();
            var page = new PageBase(context, null);
            cloud.Owner.Controls.Add(page);
            var employee = context.Data.EmployeesList[0];
            employee.Name = null;
            employee.TaxID = new string('1', 21);

            var notes = Answering((caption, text) => DialogResult.Cancel, () => Assert.False(StringFieldValidator.Validate(page, new List<Employee> { employee })));

            var note = Assert.Single(notes);
            Assert.Contains("O campo 'Nome' é obrigatório.", note);
            Assert.Contains("NIF", note);
        }

        [Fact]
        public void TheAbsenceFixMakesEachAbsenceFitItsType()
        {
            AbsenceValidator.AbsenceTypes["TST_DIAS"] = new AbsenceTypeResource { InDays = true, InHours = false };
            var day = new DateTime(2026, 12, 2);
            var absences = new BindingList<AbsenceResource>
            {
                new AbsenceResource { AbsenceType = "TST_DIAS", Unit = UnitEnumeration.Hours, StartDate = day, EndDate = day, Duration = 4 },
                new AbsenceResource { AbsenceType = "OUTRA", Unit = UnitEnumeration.Days, StartDate = day, Duration = 3 },
                new AbsenceResource { AbsenceType = "OUTRA", Unit = UnitEnumeration.HalfDays, StartDate = day, EndDate = day.AddDays(1), Duration = 1 },
                new AbsenceResource { AbsenceType = "OUTRA", Unit = UnitEnumeration.Hours, StartDate = day, EndDate = day.AddDays(2), Selected = false },
            };

            AbsenceValidator.Fix(absences);

            Assert.Equal((UnitEnumeration.Days, 1M, day), (absences[0].Unit, absences[0].Duration.Value, absences[0].EndDate.Value));
            Assert.Equal(day.AddDays(2), absences[1].EndDate);
            Assert.Equal((0.5M, day, 100M), (absences[2].Duration.Value, absences[2].EndDate.Value, absences[2].Percentage.Value));
            Assert.Equal(day.AddDays(2), absences[3].EndDate);
        }
    }
}

/*
 * Exercises the Mappings page, the data preview's validation, the field and absence validators,
 * mapping-file merging and the parent links of the payroll record types, over the sample data file
 * a shared CloudFixture supplies. Page tests change the context's MappData or Data, call CanGoNext
 * with every prompt answered by a given rule, then check the collected notes and how the records
 * were rewritten. Two tests work on plain objects without a page, and one walks every record type
 * of Contract's namespace by reflection.
 */
using Ixriren.HumanResources.GotoPayroll.Attributes;
using Ixriren.HumanResources.GotoPayroll.Engines;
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

        /// <summary>
        /// One fixture instance serves all tests in the class.
        /// </summary>
        public MappingsTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void NextOnMappingsAppliesDepartmentsVacationTypesAndDimensions()
        {
            var context = cloud.WithDataFile();
            var page = cloud.Show(new Mappings(context, null));
            // INF is mapped to itself and the first vacation gets the type OUTRO, which must read
            // FER after Next.
            context.MappData.Departments.Single(d => d.From == "INF").To = "INF";
            context.Data.VacationsList[0].AbsenceType = "OUTRO";

            // Prompts get OK and CanGoNext must succeed even though notes warn of the unmapped CAS
            // type and a profession to be created.
            var notes = Answering((caption, text) => DialogResult.OK, () => Assert.True(page.CanGoNext()));

            Assert.Contains(notes, n => n.Contains("'CAS - Casamento' não tem mapeamento") && n.Contains("'PS2521 - Analista de sistemas' vai ser automaticamente criado"));
            Assert.Equal("INF", context.Data.ContractsList.Single(c => c.InnerEmployeeKey == "E002").Department);
            Assert.Equal("FER", context.Data.VacationsList[0].AbsenceType);
            // Each of the three dimension sets gets its CentroCusto filled from the mapping, the
            // first and third in Produção.
            Assert.Equal(new[] { "Produção", "Comercial", "Produção" }, context.Data.DimensionSets.Select(d => d.CentroCusto));
        }

        [Fact]
        public void AnAbsenceInAUnitItsTypeRefusesStaysReportedAfterTheFixAndPassesInAnotherUnit()
        {
            var context = cloud.WithDataFile();
            var page = cloud.Show(new DataPreview(context, null));
            // Prompts captioned Ausências get Yes, those about absences or dimensions with a
            // contract get Cancel, all others OK; CanGoNext must return false each time.
            List<string> Next() => Answering((caption, text) => caption == "Ausências" ? DialogResult.Yes
                : text.Contains("Ausências com contrato") || text.Contains("Dimensões com contrato") ? DialogResult.Cancel : DialogResult.OK,
                () => Assert.False(page.CanGoNext()));

            try
            {
                var said = Next();
                // Before the change, the DOE refusal appears in two notes and no dimension error
                // is reported yet.
                Assert.Equal(2, said.Count(s => s.Contains("O tipo de ausência DOE não permite faltas em horas.")));
                Assert.Contains(said, s => s.Contains("A Rua deverá ter"));
                Assert.DoesNotContain(said, s => s.Contains("Dimensões com contrato"));

                // With the first absence in days every absence note disappears, the dimension note
                // about CC01 shows up and no note starts with Importação.
                context.Data.AbsencesList[0].Unit = UnitEnumeration.Days;
                said = Next();
                Assert.DoesNotContain(said, s => s.Contains("Ausência"));
                Assert.Contains(said, s => s.Contains("Dimensões com contrato = E001-01: O valor 'CC01' não existe"));
                Assert.DoesNotContain(said, s => s.StartsWith("Importação"));
            }
            finally
            {
                // AbsenceTypes is static, so it is cleared even when an assert fails, keeping its
                // contents away from other tests.
                AbsenceValidator.AbsenceTypes.Clear();
            }
        }

        [Fact]
        public void FieldValidationReportsLengthsAndRequiredFields()
        {
            var context = cloud.WithDataFile();
            // A plain PageBase placed on the fixture's owner is enough for Validate to run
            // against.
            var page = new PageBase(context, null);
            cloud.Owner.Controls.Add(page);
            var employee = context.Data.EmployeesList[0];
            employee.Name = null;
            // Name is left null although required, and TaxID gets 21 characters, one over the 20
            // allowed.
            employee.TaxID = new string('1', 21);

            // Validate returns false and both problems arrive in a single note.
            var notes = Answering((caption, text) => DialogResult.Cancel, () => Assert.False(StringFieldValidator.Validate(page, new List<Employee> { employee })));

            var note = Assert.Single(notes);
            Assert.Contains("O campo 'Nome' é obrigatório.", note);
            Assert.Contains("O campo NIF só deverá ter no máximo 20 caracteres.", note);
        }

        [Fact]
        public void TheAbsenceFixNormalisesEachSelectedAbsenceForItsOwnUnit()
        {
            // Six absences starting on the same day cover each unit, and the last one is
            // unselected.
            var day = new DateTime(2026, 12, 2);
            var absences = new BindingList<AbsenceResource>
            {
                new AbsenceResource { Unit = UnitEnumeration.Hours, StartDate = day, EndDate = day.AddDays(1), Duration = 4 },
                new AbsenceResource { Unit = UnitEnumeration.Days, StartDate = day, Duration = 3 },
                new AbsenceResource { Unit = UnitEnumeration.Days, StartDate = day, EndDate = day.AddDays(4) },
                new AbsenceResource { Unit = UnitEnumeration.HalfDays, StartDate = day, EndDate = day.AddDays(1), Duration = 1 },
                new AbsenceResource { Unit = UnitEnumeration.None, StartDate = day, EndDate = day.AddDays(2) },
                new AbsenceResource { Unit = UnitEnumeration.Hours, StartDate = day, EndDate = day.AddDays(2), Selected = false },
            };

            // Traced per row: hours keep 4, end on the start day and get 100 percent; days with a
            // duration of 3 end two days after the start, counting both ends; days ending four
            // days later get a duration of 5; half-days ending the next day become 0.5 on the
            // start day at 100 percent; None keeps its end with no duration; the unselected row is
            // left as it was.
            AbsenceValidator.Fix(absences);

            Assert.Equal((UnitEnumeration.Hours, 4M, day, 100M), (absences[0].Unit, absences[0].Duration.Value, absences[0].EndDate.Value, absences[0].Percentage.Value));
            Assert.Equal(day.AddDays(2), absences[1].EndDate);
            Assert.Equal(5M, absences[2].Duration);
            Assert.Equal((0.5M, day, 100M), (absences[3].Duration.Value, absences[3].EndDate.Value, absences[3].Percentage.Value));
            Assert.Equal((day.AddDays(2), null), (absences[4].EndDate.Value, absences[4].Duration));
            Assert.Equal(day.AddDays(2), absences[5].EndDate);
        }

        [Fact]
        public void AMappingsFileFillsTheErpListsAndAddsItsOtherItemsUntilReset()
        {
            // A context built from the owner alone, with its mappings read straight from the data
            // file.
            var context = new Context(cloud.Owner);
            context.LoadMappFileData(DataFile);
            var erp = new Mapp();
            erp.Earnings.Add(new MappItem { From = "R01" });
            erp.Earnings.Add(new MappItem { From = "R02" });
            erp.Positions.Add(new MappItem { From = "TEC" });

            // Merging into ERP lists of R01, R02 and TEC: R01 takes RS001 from the file, R02 stays
            // unmapped, and DIR, absent from the ERP, is appended marked StoredItem.
            erp.MergeMappings(context.FileMappData, null, true);

            Assert.Equal(new[] { ("R01", "RS001", false), ("R02", null, false) }, erp.Earnings.Select(i => (i.From, i.To, i.StoredItem)));
            Assert.Equal(new[] { ("TEC", false), ("DIR", true) }, erp.Positions.Select(i => (i.From, i.StoredItem)));
            // ResetMappings removes the appended DIR and leaves TEC.
            erp.ResetMappings();
            Assert.Equal(new[] { "TEC" }, erp.Positions.Select(i => i.From));
        }

        [Fact]
        public void ARecordFollowsOnlyItsCurrentParentAndShowsItsStoredKeyWithoutOne()
        {
            // Each concrete type in Contract's namespace with a Contract or Employee property of
            // that type, the matching Inner...Key property and a Selected flag is checked against
            // each parent it has.
            foreach (var type in typeof(Contract).Assembly.GetTypes().Where(t => t.Namespace == typeof(Contract).Namespace && !t.IsAbstract))
                foreach (var parent in new[] { typeof(Contract), typeof(Employee) })
                {
                    var link = type.GetProperty(parent.Name);
                    var inner = type.GetProperty("Inner" + parent.Name + "Key");
                    if (link?.PropertyType != parent || inner == null || type.GetProperty("Selected") == null)
                        continue;
                    object record = Activator.CreateInstance(type), old = Activator.CreateInstance(parent), current = Activator.CreateInstance(parent);
                    bool Selected(object o) => (bool)o.GetType().GetProperty("Selected").GetValue(o);
                    void Select(object o, bool value) => o.GetType().GetProperty("Selected").SetValue(o, value);
                    // With no parent set, the ...Key property returns the stored inner key.
                    inner.SetValue(record, "E009-01");
                    Assert.Equal("E009-01", type.GetProperty(parent.Name + "Key").GetValue(record));
                    // Serialising must not throw for every type but TaxDataContractPeriod, which
                    // is left out.
                    if (type != typeof(TaxDataContractPeriod)) Newtonsoft.Json.JsonConvert.SerializeObject(record);

                    // The record is moved from old to current; selecting and deselecting old must
                    // leave it selected, while doing so on current clears it.
                    link.SetValue(record, old);
                    link.SetValue(record, current);
                    Select(record, true);
                    Select(old, true);
                    Select(old, false);
                    Assert.True(Selected(record), type.Name);
                    Select(current, true);
                    Select(current, false);
                    Assert.False(Selected(record), type.Name);

                    // Once the link is cleared, selecting current no longer reaches the record.
                    link.SetValue(record, null);
                    Select(current, true);
                    Assert.False(Selected(record), type.Name);
                }
        }
    }
}

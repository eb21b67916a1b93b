/*
 * Checks absence records before import, rewrites selected ones so they pass those checks, and
 * merges vacation periods that touch. ValidateCore looks up the absence type, first in the static
 * AbsenceTypes cache and otherwise through the context's connector. It then checks unit, dates,
 * duration and percentage, and returns the messages; an empty builder means the item has no
 * problems. Fix sets dates, duration and percentage of selected rows by the same unit rules.
 * GroupConsecutiveDates builds a new list in which each run of adjacent day-based periods with the
 * same contract, type and unit becomes one record.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Attributes
{
    public class AbsenceValidator
    {
        /// <summary>
        /// Cache of absence types keyed by type code, shared by every call for the life of the
        /// process. A lookup that threw stores null under its code, so later items of that code get
        /// the not-found message without a new request.
        /// </summary>
        public static Dictionary<string, AbsenceTypeResource> AbsenceTypes { get; set; } = new Dictionary<string, AbsenceTypeResource>();

        private const int FullPercentage = 100;

        public static async Task<StringBuilder> ValidateCore<T>(Context _context, string itemDescription, T item) where T : AbsenceResource
        {
            StringBuilder builder = new StringBuilder();
            AbsenceTypeResource absenceTypeResource;
            try
            {
                // Cache first; only a miss goes to the service.
                if (!AbsenceTypes.TryGetValue(item.AbsenceType, out absenceTypeResource))
                {
                    absenceTypeResource = await _context.Connector.GetAsync<AbsenceTypeResource>($"payrollCore/absenceTypes/{item.AbsenceType}", _context.Subscription, default);
                }
                // Null comes either from the service or from a cached failed lookup. In both cases
                // validation stops here, because the unit checks below need the type.
                if (absenceTypeResource == null)
                {
                    builder.AppendLine($"{itemDescription}: A ausência {item.AbsenceType} não existe.");
                    return builder;
                }
                else if (!AbsenceTypes.ContainsKey(item.AbsenceType))
                {
                    // Only a found type is cached here. A non-null cache hit also reaches this
                    // branch, which is why the key is checked before adding.
                    AbsenceTypes.Add(item.AbsenceType, absenceTypeResource);
                }
            }
            catch (Exception ex)
            {
                // A failed request is remembered as null, and the exception message becomes the
                // item's only note.
                if (!AbsenceTypes.ContainsKey(item.AbsenceType))
                {
                    AbsenceTypes.Add(item.AbsenceType, null);
                }
                builder.AppendLine($"{itemDescription}: {ex.Message}");
                return builder;
            }
            
            // Unit None fails here, and none of the unit-specific checks below apply to it.
            if (item.Unit == UnitEnumeration.None)
            {
                builder.AppendLine($"{itemDescription}: A unidade é obrigatória.");
            }

            // Each unit needs its flag on the type to be exactly true; a null flag counts as not
            // allowed.
            if ((item.Unit == UnitEnumeration.Days && absenceTypeResource.InDays != true)
                || (item.Unit == UnitEnumeration.HalfDays && absenceTypeResource.InHalfDays != true)
                || (item.Unit == UnitEnumeration.Hours && absenceTypeResource.InHours != true))
            {
                // The message shows the enum member's DisplayAttribute name in lower case, so
                // every unit value that reaches this line needs that attribute.
                var displayAttribute = item.Unit.GetType().GetMember(item.Unit.ToString()).First().GetCustomAttribute<DisplayAttribute>();
                builder.AppendLine($"{itemDescription}: O tipo de ausência {item.AbsenceType} não permite faltas em {displayAttribute.Name.ToLower()}.");
            }

            switch (item.Unit)
            {
                case UnitEnumeration.Hours:
                    // Hours must fall inside one day. A missing end date fails, and only the date
                    // part is compared, so different times on the same day pass.
                    if(item.EndDate == null || item.StartDate.Value.Date != item.EndDate.Value.Date)
                    {
                        builder.AppendLine($"{itemDescription}: A data de início deve ser igual à data de fim para ausências em horas."); 
                    }

                    // The percentage may be unset, 0 or FullPercentage.
                    if(item.Percentage.GetValueOrDefault() != 0 && item.Percentage != FullPercentage)
                    {
                        builder.AppendLine($"{itemDescription}: A percentagem é inválida para ausências em horas."); 
                    }

                    break;

                case UnitEnumeration.Days:
                    if(item.EndDate != null)
                    {
                        // Inclusive day count: the 3rd to the 5th gives 3, which Duration must
                        // equal.
                        int duration = (item.EndDate.Value.Date - item.StartDate.Value.Date).Days + 1;
                        if (duration != item.Duration)
                        {
                            builder.AppendLine($"{itemDescription}: Duração inválida. Deve ser de {duration} dias.");
                        }
                    }
                    else
                    {
                        // Without an end date the duration is cleared on the item itself rather
                        // than reported.
                        item.Duration = null;
                    }
                    break;

                case UnitEnumeration.HalfDays:
                    // Half days must have Duration exactly 0.5, a single date, and a percentage of
                    // none, 0 or FullPercentage; Fix sets exactly these values.
                    if (item.Duration != 0.5M)
                    {
                        builder.AppendLine($"{itemDescription}: A duração é inválida para ausências em meios dias."); 
                    }

                    if (item.EndDate == null || item.StartDate.Value.Date != item.EndDate.Value.Date)
                    {
                        builder.AppendLine($"{itemDescription}: A data de início deve ser igual à data de fim para ausências em meios dias."); 
                    }

                    if (item.Percentage.GetValueOrDefault() != 0 && item.Percentage != FullPercentage)
                    {
                        builder.AppendLine($"{itemDescription}: A percentagem é inválida para ausências em meios dias."); 
                    }

                    break;
            }

            // A percentage above FullPercentage is rejected for every unit.
            if (item.Percentage > FullPercentage)
            {
                builder.AppendLine($"{itemDescription}: A percentagem é inválida, deve ser corrigida antes de importar.");
            }

            // Messages from several checks accumulate one line each, so one item can report more
            // than one problem.
            return builder;
        }

        /// <summary>
        /// Sets each selected row to values that the matching unit checks in ValidateCore accept,
        /// then calls ResetBindings so bound controls show the changes. Unselected rows and rows
        /// with unit None are left as they are.
        /// </summary>
        internal static void Fix<T>(BindingList<T> items) where T : AbsenceResource
        {
            foreach (T item in items)
            {
                if (!item.Selected)
                {
                    continue;
                }

                switch (item.Unit)
                {
                    case UnitEnumeration.None:
                        continue;

                    case UnitEnumeration.Hours:
                        item.EndDate = item.StartDate;
                        item.Percentage = FullPercentage;
                        continue;

                    case UnitEnumeration.Days:

                        // A given Duration wins and sets the end date: Duration 3 starting on the
                        // 3rd ends on the 5th.
                        if (item.Duration != null)
                        {
                            item.EndDate = item.StartDate.Value.AddDays(Convert.ToDouble(item.Duration.Value - 1));
                            continue;
                        }

                        // Otherwise the duration is counted from the dates, and a missing end date
                        // counts as the start date, giving 1 day.
                        item.Duration = (decimal)((item.EndDate.GetValueOrDefault(item.StartDate.Value).Date - item.StartDate.Value.Date).Days + 1);
                        continue;

                    case UnitEnumeration.HalfDays:
                        item.Duration = 0.5M;
                        item.EndDate = item.StartDate;
                        item.Percentage = FullPercentage;
                        continue;
                }
            }

            items.ResetBindings();
        }

        /// <summary>
        /// Returns a new list in which the records merged into a run are left out, and the first
        /// record of each run is changed in place. Records are grouped by contract, absence type
        /// and unit. Only Days groups merge; the others are copied sorted by start date.
        /// </summary>
        internal static BindingList<VacationResource> GroupConsecutiveDates(BindingList<VacationResource> absencesInput)
        {
            var groups = absencesInput.GroupBy(r => new
            {
                r.ContractKey,
                r.AbsenceType,
                r.Unit
            });
            var newAbsences = new List<VacationResource>();

            foreach (var group in groups)
            {
                var values = group.OrderBy(d => d.StartDate).ToList();
                if (group.Key.Unit != UnitEnumeration.Days)
                {
                    newAbsences.AddRange(values);
                    continue;
                }

                var enumerator = values.GetEnumerator();
                // GroupBy yields no empty group, so this first MoveNext always finds a record.
                enumerator.MoveNext();

                var current = enumerator.Current;
                if (current.Duration != null)
                {
                    if (current.Unit == UnitEnumeration.HalfDays)
                    {
                        current.Duration = 0.5M;
                        newAbsences.Add(current);
                        continue;
                    }

                    if (current.Unit == UnitEnumeration.Days)
                    {
                        // Inclusive days of its own period, as for a merged one.
                        current.Duration = current.EndDate == null ? current.Duration : (decimal)((current.EndDate - current.StartDate).Value.Days + 1);
                    }
                }

                // The first record of a group always opens a run.
                newAbsences.Add(current);

                while (enumerator.MoveNext())
                {
                    // Periods count as adjacent when the next one starts no later than the day
                    // after the current end. An end on the 5th merges with a start on the 6th.
                    // Merged records are dropped, and the first record is changed in place. A
                    // period without an end date merges with nothing.
                    if (enumerator.Current.StartDate <= current.EndDate?.AddDays(1) && enumerator.Current.EndDate != null)
                    {
                        // The later end is kept, so a period inside the current one does not
                        // shorten it: 1st–10th with 3rd–5th stays 1st–10th.
                        current.EndDate = Extensions.Max(enumerator.Current.EndDate.Value, current.EndDate.Value);
                        // Duration is recounted over the whole run: 1st–5th merged with 6th–8th
                        // gives 8.
                        current.Duration = (decimal)((current.EndDate - current.StartDate).Value.Days + 1);
                        continue;
                    }

                    // A gap, or a record without an end date, starts a new run with this record.
                    current = enumerator.Current;
                    if (current.Duration != null)
                    {
                        current.Duration = (decimal)(current.Duration);
                    }
                    newAbsences.Add(current);
                }
            }

            // The result is sorted by contract and then start date, not kept in input order.
            return new BindingList<VacationResource>(newAbsences.OrderBy(e => e.ContractKey).ThenBy(e => e.StartDate).ToList());
        }
    }
}

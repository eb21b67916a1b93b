/*
 * Runs attribute-driven checks over a list of records behind a progress dialog and reports whether
 * the user can proceed. GetPropertiesToValidate collects, once per call, the readable string
 * properties carrying MaxLength, Required or MappItem. ValidateCore applies these to each item
 * through ValidateProperties and adds the absence or dimension checks for those exact item types.
 * Each item's messages go to the dialog through the progress callback with a percentage, and the
 * dialog's result decides the return value.
 */
using Ixriren.HumanResources.GotoPayroll.Attributes;
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Pages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Attributes
{
    public static class StringFieldValidator
    {
        /// <summary>
        /// Returns true without a dialog when there are no items or nothing to check. The owner
        /// window must be a PageBase, because its context is read through a cast.
        /// </summary>
        public static bool Validate<T>(IWin32Window ownerWindow, IList<T> items)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            if (items.Count == 0)
            {
                return true;
            }

            var propertiesToValidate = GetPropertiesToValidate<T>();
            if (propertiesToValidate.Count == 0)
            {
                return true;
            }

            var type = typeof(T);
            var itemTypeName = type.Name;
            // A DescriptionAttribute on the item type replaces the class name in messages and in
            // the dialog title.
            if (type.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute descriptionAttribute)
            {
                itemTypeName = descriptionAttribute.Description;
            }

            var _context = ((PageBase)ownerWindow)._context;

            var result = FormMostraNotas.ExecuteAsync(ownerWindow, async (p, a) =>
            {
                int currentProgress = 0;

                if (AppConfiguration.Environment.Parallel)
                {
                    // Items run concurrently up to ParallelItems, so the counter is raised with
                    // Interlocked, and progress reports may arrive out of item order.
                    await items.ForEachAsync(AppConfiguration.Environment.ParallelItems, async x =>
                    {
                        // Cancellation is checked before each item starts; an item already being
                        // validated still finishes.
                        if (a.IsCancellationRequested)
                        {
                            throw new OperationCanceledException();
                        }

                        string notes = await ValidateCore<T>(x, propertiesToValidate, itemTypeName, _context);

                        // The percentage truncates: 3 of 8 items gives 37.
                        p.Invoke(x, new ProgressChangedEventArgs((int)((decimal)Interlocked.Increment(ref currentProgress) * 100 / items.Count), notes));
                    });
                }
                else
                {
                    foreach (T item in items)
                    {
                        string notes = await ValidateCore<T>(item, propertiesToValidate, itemTypeName, _context);

                        p.Invoke(item, new ProgressChangedEventArgs((int)((decimal)(++currentProgress) * 100 / items.Count), notes));
                    }
                }
            }, $"A validar {itemTypeName}...", _context.Parameters.GetLogFile("Validations"));

            // Elapsed time is written only when the result is not OK.
            if (result != DialogResult.OK)
            {
                sw.Stop();
                ConsoleHelper.WriteInformation($"Valitaions-{itemTypeName}-Elapsed: {sw.Elapsed.ToString(@"m\:ss\.fff")}");
            }

            return result == DialogResult.OK;
        }

        private static async Task<string> ValidateCore<T>(T item, List<ValidationInfo> propertiesToValidate, string itemTypeName, Context _context)
        {
            var validations = ValidateProperties(_context, item, itemTypeName, propertiesToValidate);
            // Exact type comparison: only a list typed as AbsenceResource or VacationResource gets
            // the absence checks, not one typed as any other derived type.
            if (typeof(T) == typeof(AbsenceResource) || typeof(T) == typeof(VacationResource))
            {
                var itemDescription = GetItemDescription(item.GetType(), itemTypeName, item);
                validations.Append(await AbsenceValidator.ValidateCore(_context, itemDescription, item as AbsenceResource));
            }

            if (typeof(T) == typeof(DimensionSetData))
            {
                var itemDescription = GetItemDescription(item.GetType(), itemTypeName, item);
                validations.Append(await DimensionValidator.ValidateCore(_context, itemDescription, item));
            }

            return validations.ToString();
        }

        /// <summary>
        /// Runs the attributes held by each ValidationInfo entry. A ValidationException becomes one
        /// line prefixed by the item description, and the loop goes on to the next entry; other
        /// exceptions are not caught. Messages name the property by its display name when it has
        /// one, otherwise by the property name.
        /// </summary>
        public static StringBuilder ValidateProperties(Context _context, object item, string itemTypeName, List<ValidationInfo> propertiesToValidate)
        {
            StringBuilder validations = new StringBuilder();

            foreach (var propertyToValidate in propertiesToValidate)
            {
                try
                {
                    var value = propertyToValidate.PropertyInfo.GetValue(item, null);
                    if (propertyToValidate.MaxLengthAttribute != null)
                        propertyToValidate.MaxLengthAttribute.Validate(value, propertyToValidate.DescriptionAttribute?.DisplayName ?? propertyToValidate.PropertyInfo.Name);

                    if (propertyToValidate.RequiredAttribute != null)
                        propertyToValidate.RequiredAttribute.Validate(value, propertyToValidate.DescriptionAttribute?.DisplayName ?? propertyToValidate.PropertyInfo.Name);

                    if (propertyToValidate.MappItemAttribute != null)
                        propertyToValidate.MappItemAttribute.Validate(_context, value, propertyToValidate.DescriptionAttribute?.DisplayName ?? propertyToValidate.PropertyInfo.Name);
                }
                catch (ValidationException e)
                {
                    validations.AppendLine(GetItemDescription(item.GetType(), itemTypeName, item) + ": " + e.Message);
                }
            }

            return validations;
        }

        public static List<ValidationInfo> GetPropertiesToValidate<T>()
        {
            var properties = typeof(T).GetProperties();
            List<ValidationInfo> propertiesToValidate = new List<ValidationInfo>();

            foreach (var property in properties)
            {
                // Only readable string properties without XmlIgnore are considered.
                if (!(property.CanRead && (property.PropertyType == typeof(string) && property.GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).FirstOrDefault() == null)))
                    continue;

                var displayNameAttribute = property.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;

                var maxLengthAttribute = property.GetCustomAttributes(typeof(MaxLengthAttribute), true).FirstOrDefault() as MaxLengthAttribute;
                if (maxLengthAttribute != null)
                {
                    // Each attribute found adds its own entry, so a property with both MaxLength
                    // and Required gets two entries and can produce two messages.
                    propertiesToValidate.Add(new ValidationInfo(property, maxLengthAttribute, displayNameAttribute));
                }

                var requiredAttribute = property.GetCustomAttributes(typeof(RequiredAttribute), true).FirstOrDefault() as RequiredAttribute;
                if (requiredAttribute != null)
                {
                    propertiesToValidate.Add(new ValidationInfo(property, requiredAttribute, displayNameAttribute));
                }

                var mappItemAttribute = property.GetCustomAttributes(typeof(MappItemAttribute), true).FirstOrDefault() as MappItemAttribute;
                if (mappItemAttribute != null)
                {
                    propertiesToValidate.Add(new ValidationInfo(property, mappItemAttribute, displayNameAttribute));
                }
            }

            return propertiesToValidate;
        }

        public static string GetItemDescription(Type itemType, string itemTypeName, object item)
        {
            // Joins every property marked with KeyAttribute as its lower-cased display name or
            // property name, then an equals sign and the value. A key Code of 12 on type name
            // Absence gives "Absence com code = 12".
            return $"{itemTypeName} com " + string.Join(", ", itemType.GetProperties().Where(p => p.GetCustomAttributes(typeof(KeyAttribute), true).Any()).Select(p => $"{((p.GetCustomAttribute(typeof(DisplayNameAttribute), true) as DisplayNameAttribute)?.DisplayName?.ToLower() ?? p.Name.ToLower())} = {GetPropertyValue(p, item)}"));
        }

        private static string GetPropertyValue(PropertyInfo p, object item)
        {
            var value = p.GetValue(item, null);
            switch (value)
            {
                // Dates use the current culture's short date format, and a null value leaves the
                // value part empty in the description.
                case DateTime dateValue:
                    return dateValue.ToShortDateString();
                case null:
                    return null;
                default:
                    return value.ToString();
            }
        }
    }
}

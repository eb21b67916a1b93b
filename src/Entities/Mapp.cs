/*
 * Keeps a fixed set of mapping lists that pair source values (From) with target values (To). Each
 * list is bound to one remote catalogue. Mapp finds every public property whose declared type is
 * MappItems by reflection and applies the same step to each list: merge stored and default
 * mappings, reset, check validity, validate remotely, or load catalogue entries. MappItems is a
 * BindingList that holds its service template, key attribute and flags, and writes the fetched
 * catalogue into the static Items cache. DataSource reads that cache back, so it stays empty until
 * LoadMappingsAsync has run for the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Properties;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    /// <summary>
    /// Root of the mapping configuration. The methods below never name the properties; they
    /// enumerate them by type, so a new property of type MappItems joins every operation without
    /// further code.
    /// </summary>
    public class Mapp
    {
        /// <summary>
        /// Catalogue cache shared by all Mapp instances and keyed by base endpoint, for example
        /// "payrollCore/earnings". Lists with the same base endpoint share one entry:
        /// BenefitAccountsSubFerias and BenefitAccountsSubNatal both resolve to
        /// "payrollCore/benefitAccountTypes".
        /// </summary>
        [XmlIgnore]
        public static Dictionary<string, IList<EntityMappingBase>> Items = new Dictionary<string, IList<EntityMappingBase>>();

        /// <summary>
        /// Each list gets a description, a service template and a key attribute. GetBaseEndpoint
        /// strips the {key}, {company} and {country} placeholders and any outer slashes to form the
        /// cache key.
        /// </summary>
        public Mapp()
        {
            Earnings = new MappItems("Remunerações", "payrollCore/earnings", "earningKey");
            Deductions = new MappItems("Descontos", "payrollCore/deductions", "deductionKey");
            WorkLocations = new MappItems("Estabelecimentos", "payrollCore/workLocations/{company}/{key}", "workLocationKey");
            // CanEditItems is set here while the list is still empty, so no item is touched yet.
            // The flag is kept in the field and copied to items whenever the getter is read later,
            // as MergeMappings does.
            Positions = new MappItems("Funções", "peopleCore/positions", "positionKey")
            {
                CanEditItems = true
            };
            ProfessionalCategories = new MappItems("Categorias Profissionais", "peopleCore/professionalCategories/{key}/{country}", "professionalCategoryKey")
            {
                CanEditItems = true
            };
            HiringReason = new MappItems("Motivos de Admissão", "payrollCore/hiringReasons", "hiringReasonKey");
            ContractType = new MappItems("Tipos de Vínculo", "payrollCore/contractTypes", "contractTypeKey");
            Professions = new MappItems("Profissões", "peopleCore/professions", "professionKey")
            {
                CanEditItems = true,
                DataLoader = true
            };
            EarningNatures = new MappItems("Naturezas", "payrollCore/earningNatures", "earningNatureKey");
            Calendars = new MappItems("Calendários", "businesscore/nonWorkingDays", "nonWorkingDayKey");
            // The trailing slash is trimmed by GetBaseEndpoint, which gives
            // "payrollCore/workRuleSets".
            WorkRuleSets = new MappItems("IRCTs", "payrollCore/workRuleSets/", "workRuleSetKey");
            BenefitAccountsSubFerias = new MappItems("Conta de Benefício Sub. Férias", "payrollCore/benefitAccountTypes", "benefitAccountTypeKey");
            BenefitAccountsSubNatal = new MappItems("Conta de Benefício Sub. Natal", "payrollCore/benefitAccountTypes", "benefitAccountTypeKey");
            Schedules = new MappItems("Horários", "peopleCore/schedules", "scheduleKey");
            Educations = new MappItems("Formação Académica", "peopleCore/educations", "educationKey")
            {
                CanEditItems = true,
                DataLoader = true
            };
            AbsenceTypes = new MappItems("Tipos de Ausência", "payrollCore/absenceTypes", "absenceTypeKey");
            PaymentMethods = new MappItems("Métodos de Pagamento", "financialcore/paymentmethods", "paymentmethodKey");
            Departments = new MappItems("Departamentos", "peoplecore/departments", "departmentKey")
            {
                CanEditItems = true
            };
            // The training lists use "code" as their key attribute, not a "...Key" name.
            TrainingArea = new MappItems("Áreas de Formação", "people/trainingAreas", "code")
            {
                CanEditItems = true,
                DataLoader = true
            };
            // With IsToValidate true, MappItems.ValidateMappingsAsync returns before doing
            // anything for this list.
            TrainingSchedule = new MappItems("Horário de Formação", "people/trainingSchedules", "code")
            {
                IsToValidate = true
            };
            TrainingType = new MappItems("Modalidade de Formação", "people/trainingTypes", "code") { IsToValidate = true };
            TrainingInitiative = new MappItems("Iniciativa de Formação", "people/trainingInitiatives", "code")
            {
                IsToValidate = false,
            };
            TrainingQualificationLevel = new MappItems("Nível de Qualificação da Formação", "people/trainingQualificationLevels", "code")
            {
                IsToValidate = true
            };
            TrainingEntityType = new MappItems("Tipo de Entidade Formadora", "people/trainingEntities", "code")
            {
                IsToValidate = true
            };
            TrainingEntity = new MappItems("Entidade Formadora", "businessCore/parties", "partyKey")
            {
                IsToValidate = true
            };
            CertificationType = new MappItems("Tipo de Certificado", "people/certificationTypes", "code")
            {
                IsToValidate = true
            };
            TrainingReferencePeriod = new MappItems("Período de Referência da Formação", "people/trainingReferencePeriods", "code")
            {
                IsToValidate = true
            };
        }

        /// <summary>
        /// The public setters let a whole list be replaced. A property that is null is skipped by
        /// every reflective loop below.
        /// </summary>
        public MappItems Earnings { get; set; }
        public MappItems Deductions { get; set; }
        public MappItems WorkLocations { get; set; }
        public MappItems Positions { get; set; }
        public MappItems ProfessionalCategories { get; set; }
        public MappItems HiringReason { get; set; }
        public MappItems ContractType { get; set; }
        public MappItems Professions { get; set; }
        public MappItems EarningNatures { get; set; }
        public MappItems Calendars { get; set; }
        public MappItems WorkRuleSets { get; set; }
        public MappItems BenefitAccountsSubFerias { get; set; }
        public MappItems BenefitAccountsSubNatal { get; set; }
        public MappItems Schedules { get; set; }
        public MappItems Educations { get; set; }
        public MappItems AbsenceTypes { get; set; }
        public MappItems PaymentMethods { get; set; }
        public MappItems Departments { get; set; }
        public MappItems TrainingArea { get; set; }
        public MappItems TrainingSchedule { get; set; }
        public MappItems TrainingType { get; set; }
        public MappItems TrainingInitiative { get; set; }
        public MappItems TrainingQualificationLevel { get; set; }
        public MappItems TrainingEntityType { get; set; }
        public MappItems TrainingEntity { get; set; }
        public MappItems CertificationType { get; set; }
        public MappItems TrainingReferencePeriod { get; set; }

        /// <summary>
        /// For each list, the target keeps its own items. A default To fills a To that is still
        /// null, and a non-null stored To then overrides it. Stored items with no matching From are
        /// appended. Example: target A→null, default A→"X", source A→"Y" and B→"Z". A ends with
        /// DefaultValue "X" and To "Y", and B is appended with StoredItem set to markStoredItems.
        /// </summary>
        public void MergeMappings(Mapp sourceMap, Mapp defaultMap, bool markStoredItems = true)
        {
            foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.PropertyType == typeof(MappItems)))
            {
                // Either map may be null. A null default map leaves DefaultValue untouched.
                var defaultMapper = defaultMap != null ? property.GetValue(defaultMap) as MappItems : null;
                var sourceMapper = sourceMap != null ? property.GetValue(sourceMap) as MappItems : null;
                var targetMapper = property.GetValue(this) as MappItems;
                if (targetMapper == null)
                {
                    continue;
                }

                // Reading these getters copies the edit flag and the base endpoint (as Key) onto
                // each item already in the target. Items appended below are not yet in the list at
                // this point.
                var canEdit = targetMapper.CanEditItems;
                var serviceUri = targetMapper.BaseService;
                // A null source gives an empty list, so nothing is appended at the end.
                var storedItems = sourceMapper?.ToList() ?? new List<MappItem>();

                foreach (MappItem mapItem in targetMapper)
                {
                    // Setting To again resolves it against the loaded catalogue.
                    mapItem.To = mapItem.To;
                    // The match is on From with string equality, and the first default item with
                    // that From wins.
                    var defaultItem = defaultMapper?.FirstOrDefault(mi => mi.From == mapItem.From);
                    // A blank default To is ignored, and DefaultValue keeps its previous value.
                    if (!string.IsNullOrWhiteSpace(defaultItem?.To))
                    {
                        mapItem.DefaultValue = defaultItem.To;
                        mapItem.To = (mapItem.To == null) ? mapItem.DefaultValue : mapItem.To;
                    }

                    // When the source holds two items with the same From, only the first is
                    // consumed here. The second is appended later as a stored item.
                    var storedItem = storedItems.FirstOrDefault(mi => mi.From == mapItem.From);
                    if (storedItem != null)
                    {
                        // A null stored To keeps the value set from the default or already
                        // present.
                        mapItem.To = storedItem.To ?? mapItem.To;

                        // Removing the matched item keeps it out of the append step below.
                        storedItems.Remove(storedItem);
                    }
                }

                storedItems.ForEach(mi =>
                {
                    mi.StoredItem = markStoredItems;
                    targetMapper.Add(mi);
                });

                // Raises a list reset so that bound views reread every item's To, which was
                // changed in place above.
                targetMapper.ResetBindings();
            }
        }

        /// <summary>
        /// Delegates to each list's ResetMappings, which drops stored items and restores defaults.
        /// </summary>
        public void ResetMappings()
        {
            foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.PropertyType == typeof(MappItems)))
            {
                var targetMapper = property.GetValue(this) as MappItems;
                if (targetMapper == null)
                {
                    continue;
                }

                targetMapper.ResetMappings();
            }
        }

        /// <summary>
        /// Validar se todos os mapas estão válidos
        /// </summary>
        internal bool IsValid()
        {
            // Uses &= so that every list is checked. A list with no items counts as valid because
            // All on an empty sequence is true.
            bool isValid = true;
            foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.PropertyType == typeof(MappItems)))
            {
                var targetMapper = property.GetValue(this) as MappItems;
                if (targetMapper == null)
                {
                    continue;
                }

                isValid &= targetMapper.All(e => e.IsValid);
            }

            return isValid;
        }

        /// <summary>
        /// Only lists holding at least one invalid item are validated. count is the total number of
        /// items in those lists. index counts callback invocations, and MappItems raises these at
        /// the start, for messages and at the end. Example: count 8, index 4 gives
        /// Convert.ToInt32(100d / 8 * 4) = 50. When no list needs work, both loops are skipped and
        /// count is never used as a divisor.
        /// </summary>
        internal async Task ValidateMappingsAsync(Engines.Context _context, ProgressChangedEventHandler progressDispatcher, CancellationTokenSource cancellationToken)
        {
            int index = 0;
            List<MappItems> items = new List<MappItems>();
            foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.PropertyType == typeof(MappItems)))
            {
                var targetMapper = property.GetValue(this) as MappItems;
                if (targetMapper == null)
                {
                    continue;
                }

                if (!targetMapper.All(e => e.IsValid))
                {
                    items.Add(targetMapper);
                }

            }
            var count = items.Select(p => p.Count()).Sum();
            Stopwatch timer = new Stopwatch();
            timer.Start();
            if (AppConfiguration.Environment.Parallel)
            {
                // In parallel mode index is incremented from several continuations, so atomically.
                await items.ForEachAsync(100, async (target) =>
                {
                    await target.ValidateMappingsAsync(_context, callback =>
                    {
                        Interlocked.Increment(ref index);
                        progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / count * index), callback));

                    }, cancellationToken);
                });
            }
            else
            {
                // In sequential mode each list finishes before the next starts, so the callbacks
                // arrive in list order.
                foreach (MappItems target in items)
                {
                    await target.ValidateMappingsAsync(_context, callback =>
                    {
                        index++;
                        progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / count * index), callback));

                    }, cancellationToken);
                }
            }
            timer.Stop();
            // Elapsed time is printed as minutes:seconds.milliseconds.
            ConsoleHelper.WriteInformation($"ValidateMappings-Elapsed: {timer.Elapsed.ToString(@"m\:ss\.fff")}");
        }


        /// <summary>
        /// Each list is loaded without its own dispatcher. Progress is reported once per property,
        /// by its position among all MappItems properties. Example: with 27 properties, the ninth
        /// gives Convert.ToInt32(100d / 27 * 9) = 33. index advances before the null check, so a
        /// null list still moves progress on. Count() re-runs the reflection query on every report.
        /// </summary>
        internal async Task LoadMappingsAsync(Engines.Context _context, ProgressChangedEventHandler progressDispatcher, CancellationTokenSource cancellationToken)
        {
            int index = 0;
            var propertiesInfo = GetType().GetProperties().Where(p => p.PropertyType == typeof(MappItems));
            Stopwatch timer = new Stopwatch();
            timer.Start();
            if (AppConfiguration.Environment.Parallel)
            {
                await propertiesInfo.ForEachAsync(100, async (PropertyInfo propertyInfo) =>
                {
                    index++;
                    var target = propertyInfo.GetValue(this) as MappItems;
                    if (target == null)
                        return;

                    await target.LoadMappingsAsync(_context, null, cancellationToken).ConfigureAwait(false);

                    progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / propertiesInfo.Count() * index), target.Description));
                });
            }
            else
            {
                foreach (PropertyInfo property in propertiesInfo)
                {
                    index++;
                    var target = property.GetValue(this) as MappItems;
                    if (target == null)
                        continue;

                    await target.LoadMappingsAsync(_context, null, cancellationToken).ConfigureAwait(false);

                    progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / propertiesInfo.Count() * index), target.Description));
                }
            }
            timer.Stop();
            ConsoleHelper.WriteInformation($"LoadMappings-Elapsed: {timer.Elapsed.ToString(@"m\:ss\.fff")}");
        }
    }

    /// <summary>
    /// A BindingList, so item additions, removals and resets reach bound views. The extra members
    /// describe which remote catalogue the items map to.
    /// </summary>
    public class MappItems : BindingList<MappItem>
    {
        private bool _canEditItems;

        /// <summary>
        /// Service, Description and KeyAttribute stay null here. GetBaseEndpoint then returns
        /// empty, so loading is skipped and validation marks every item valid.
        /// </summary>
        public MappItems()
        {
        }

        /// <summary>
        /// Null arguments throw, but empty strings are accepted.
        /// </summary>
        public MappItems(string description, string service, string keyAttribute)
        {
            this.Service = service ?? throw new ArgumentNullException("service");
            this.KeyAttribute = keyAttribute ?? throw new ArgumentNullException("keyAttribute");
            this.Description = description ?? throw new ArgumentNullException("description");
        }

        public string Service { get; }

        public string Description { get; }

        public string KeyAttribute { get; }

        /// <summary>
        /// Besides returning the placeholder-free endpoint, the getter writes it into every item's
        /// Key on each read. DataSource reads it up to four times.
        /// </summary>
        public string BaseService
        {
            get
            {
                string baseService = GetBaseEndpoint();
                ForEach(e => e.Key = baseService);
                return baseService;
            }
        }

        public bool CanEditItems
        {
            get
            {
                // Both accessors push the flag onto current items, so items added later pick it
                // up on the next access.
                ForEach(e => e.IsEditable = this._canEditItems);
                return _canEditItems;
            }
            set
            {
                ForEach(e => e.IsEditable = value);
                this._canEditItems = value;
            }
        }

        public bool IsToValidate { get; set; }

        /// <summary>
        /// When nothing is cached for the base endpoint, or the entry is null, a fresh empty list
        /// is returned. That list is not stored, so adding to it does not reach the cache.
        /// </summary>
        public IList<EntityMappingBase> DataSource
        {
            get
            {
                if (string.IsNullOrEmpty(BaseService) || !Mapp.Items.ContainsKey(BaseService)
                    || Mapp.Items[BaseService] == null)
                {
                    return new List<EntityMappingBase>();
                }

                return Mapp.Items[BaseService];
            }
            // The lists load in parallel, so the shared dictionary is written under a lock.
            set { lock (Mapp.Items) Mapp.Items[BaseService] = value; }
        }

        public bool DataLoader { get; set; }

        /// <summary>
        /// Items added by MergeMappings as stored items are dropped. Every remaining item goes back
        /// to its default, or to its own From when it has none. Example: From "A" with DefaultValue
        /// null ends with To "A", IsValid false and Imported false.
        /// </summary>
        public void ResetMappings()
        {
            // The ToList snapshot lets Remove run without changing the sequence being enumerated.
            this.Where(i => i.StoredItem).ToList().ForEach(i =>
            {
                this.Remove(i);
            });

            this.ToList().ForEach(i =>
            {
                i.To = i.DefaultValue ?? i.From;
                i.IsValid = false;
                i.Imported = false;
            });

            this.ResetBindings();
        }

        /// <summary>
        /// The callback receives null as a start marker, then messages from each item's validation,
        /// then null as an end marker. Mapp counts all of these for its progress.
        /// </summary>
        internal async Task ValidateMappingsAsync(Engines.Context _context, Action<string> callback, CancellationTokenSource cancellationToken)
        {
            // Returning here skips even the start marker, so these lists add nothing to Mapp's
            // progress index.
            if (this.IsToValidate)
            {
                return; // Este mapeamento não deve ser obrigatório e como tal não necessita de ser validado
            }

            callback.Invoke(null);

            if (this.All(e => e.IsValid))
            {
                return; // Está tudo válido não precisamos de fazer mais nada
            }

            // A list without a service template cannot be checked remotely, so every item is
            // marked valid.
            if (string.IsNullOrWhiteSpace(this.Service))
            {
                this.ForEach(i => i.IsValid = true);
                return; // Este mapmento não possui serviço logo está tudo válido
            }

            bool titleReported = false;
            // Items are validated one after another. Each one gets an endpoint built from the
            // service template and the context.
            foreach (var mapItem in this)
            {
                await mapItem.ValidateMappingAsync(_context, mapItem.GetEndpoint(Service, _context), content =>
                {
                    // In parallel mode, messages from different lists interleave. Each non-empty
                    // message therefore carries the list description as a prefix, and empty
                    // messages are dropped.
                    if (AppConfiguration.Environment.Parallel)
                    {
                        if (!string.IsNullOrWhiteSpace(content))
                            callback.Invoke($"{Description} ::{content}");
                    }
                    else
                    {
                        // In sequential mode the description is sent once, before the first
                        // non-empty message, and every message, empty ones included, is forwarded
                        // after it.
                        if (!string.IsNullOrWhiteSpace(content) && !titleReported)
                        {
                            callback.Invoke(Description);
                            titleReported = true;
                        }
                        callback.Invoke(content);
                    }
                }, cancellationToken);
            }

            callback.Invoke(null);
        }

        /// <param name="_context">Token onde estão as configurações</param>
        internal async Task LoadMappingsAsync(Engines.Context _context, ProgressChangedEventHandler progressDispatcher, CancellationTokenSource cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(this.BaseService))
            {
                return;
            }

            progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(0, Description));

            var response = await _context.Connector.GetAsync<ODataResponse<EntityMappingBase>>(AppConfiguration.Environment.ProductBaseAddress.Trim('/'), ODataResponse<EntityMappingBase>.OdataUrlMetadata($"api/{_context.Subscription.SubscriptionKey}/{this.BaseService}", string.Empty), cancellationToken.Token).ConfigureAwait(false);

            var sortedItems = response?.Items.OrderBy(e => e.Key).ToList();
            var ofCompany = sortedItems?.Where(e => e.Company == null || e.Company == _context.Parameters.TargetRoseCompany.Codigo).ToList();
            if (progressDispatcher != null && ofCompany != null)
            {
                var index = 0;
                foreach (var item in ofCompany)
                {
                    // These reports only count through the loaded entries, from 0 up to (n-1)/n.
                    // With 4 entries they give 0, 25, 50 and 75. Mapp passes a null dispatcher, so
                    // this loop does not run from there.
                    progressDispatcher(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / ofCompany.Count * index), Description));
                    index++;
                }
            }
            DataSource = ofCompany;
        }

       
        /// <summary>
        /// Walks the live list, so the action must not add or remove items.
        /// </summary>
        internal void ForEach(Action<MappItem> action)
        {
            foreach (MappItem mapItem in this)
            {
                action(mapItem);
            }
        }

        /// <summary>
        /// Example: "peopleCore/professionalCategories/{key}/{country}" becomes
        /// "peopleCore/professionalCategories//" after the replacements, and Trim('/') turns it
        /// into "peopleCore/professionalCategories". Only the ends are trimmed, so a placeholder in
        /// the middle would leave "//".
        /// </summary>
        public string GetBaseEndpoint()
        {
            if (string.IsNullOrWhiteSpace(this.Service))
            {
                return string.Empty;
            }

            return Service.Replace("{key}", string.Empty)
                .Replace("{company}", string.Empty)
                .Replace("{country}", string.Empty)
                .Trim('/')
                .Trim();
        }
    }

}

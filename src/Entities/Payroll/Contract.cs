/*
 * Holds one employment contract as a bindable record: most setters store the value and raise
 * PropertyChanged with that property's name, and attributes on the properties drive a property
 * grid (display name, category, visibility), DataAnnotations validation and JSON/XML
 * serialization. The Employee setter links the contract to an employee by subscribing to its
 * change events. Through that link, when auto-selection of dependencies is on, the contract's
 * Selected flag follows the employee's, and a change of the employee's key rebuilds ContractKey.
 * EmployeeKey is derived: the attached employee's key comes first, and the stored InnerEmployeeKey
 * is the fallback. Assigning Employee overwrites ContractKey, so a custom key has to be set after
 * it.
 */
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.Xml.Serialization;
using MappItemAttribute = Ixriren.HumanResources.GotoPayroll.MappItemAttribute;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// The Required, MaxLength and Range attributes below take effect only when something runs
    /// DataAnnotations validation. The setters themselves accept empty, over-long or out-of-range
    /// values without complaint.
    /// </summary>
    [Description("Contrato")]
    public class Contract : INotifyPropertyChanged, ISelectable
    {
        /// <summary>
        /// Raised by the setters with their own property name, and by the employee handler for
        /// ContractKey and EmployeeKey, since neither of those changes through its own setter in
        /// that case.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Written by three paths: the ContractKey setter, the Employee setter and the employee's
        /// key-change handler. Whichever runs last wins.
        /// </summary>
        private string _contractKey;

        /// <summary>
        /// Starts true, so a new contract is selected until cleared. JsonIgnore keeps the flag out
        /// of JSON.
        /// </summary>
        private bool _selecionado = true;

        [DisplayName("Selecionado")]
        [Category("Geral")]
        [JsonIgnore]
        public bool Selected
        {
            get => _selecionado;
            set
            {
                // This equality check ends the round trip with the employee handler. Selecting the
                // contract selects the employee, the employee reports Selected, the handler
                // assigns the same value back, and nothing further is raised here.
                if(_selecionado != value)
                {
                    _selecionado = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));

                    // Selection pulls in the employee but deselection does not push out. Setting
                    // true on a contract whose employee is unselected selects the employee;
                    // setting false leaves the employee as it is.
                    if (AppConfiguration.Environment.AutoSelectDependencies && value && Employee != null && !Employee.Selected)
                    {
                        Employee.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only one employee is linked at a time; its change events feed the handler stored beside
        /// it.
        /// </summary>
        private Employee _employee;
        /// <summary>
        /// Holds the exact delegate that was subscribed. Unsubscribing with a fresh lambda would
        /// remove nothing, and a replaced employee would keep rewriting this contract's key and
        /// selection.
        /// </summary>
        private PropertyChangedEventHandler _employeeChanged;

        /// <summary>
        /// Hidden from the grid but still serialized, because it has no JsonIgnore or XmlIgnore.
        /// </summary>
        private string _company;

        [DisplayName("Empresa")]
        [Category("Geral")]
        [Browsable(false)]
        public string Company
        {
            get => _company;
            set
            {
                _company = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Company)));
            }
        }

        /// <summary>
        /// The employee object itself is never serialized; only its key travels, as EmployeeKey.
        /// The setter raises no PropertyChanged for Employee itself or for the ContractKey it
        /// resets.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Employee Employee
        { get => _employee;
            set
            {
                // Must run before _employee is replaced, since it needs the old reference to
                // detach from.
                if (_employee != null) _employee.PropertyChanged -= _employeeChanged;
                _employee = value;

                // Any ContractKey set earlier is discarded here. With an employee whose string
                // form is E1 the key becomes E1-01; with null the interpolation yields -01.
                _contractKey = $"{_employee}-01";

                // The previous employee's handler was removed above; null detaches the contract.
                if (_employee != null) _employee.PropertyChanged += _employeeChanged = (sender, e) =>
                {
                    // The string comparison matches the employee's own "Selected" notification,
                    // because nameof yields the bare name. Both directions apply: deselecting the
                    // employee also clears the contract.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == nameof(Selected))
                    {
                        // The captured value is the employee passed to this setter, whose
                        // handler is the only one attached.
                        Selected = value.Selected;
                    }

                    // Same name-matching approach: the employee's "EmployeeKey" notification
                    // triggers a rebuild, which again discards any key set through the ContractKey
                    // setter.
                    if (e.PropertyName == nameof(EmployeeKey))
                    {
                        _contractKey = $"{_employee}-01";
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractKey)));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmployeeKey)));
                    }
                };
            }
        }
        /// <summary>
        /// Get-only and computed on each read. It is the [Key] member and is written to JSON as
        /// "employee"; changes to it are announced by InnerEmployeeKey's setter and by the employee
        /// handler.
        /// </summary>
        [DisplayName("Colaborador")]
        [Key]
        [Category("Geral")]
        [JsonProperty("employee")]
        public string EmployeeKey { get => InnerEmployeeKey; }

        /// <summary>
        /// Mirrors ContractKey and raises no event of its own; listeners have to watch ContractKey.
        /// </summary>
        [Browsable(false)]
        public string BaseEntityKey
        {
            get { return ContractKey; }
        }


        [DisplayName("Contrato")]
        [Category("Geral")]
        [JsonProperty("contractKey")]
        public string ContractKey {
            get => _contractKey;
            // The assigned value lasts only until the next Employee assignment or employee key
            // change, both of which rebuild the key.
            set
            {
                _contractKey = value;
                
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractKey)));
            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerEmployeeKey
        {
            // With an employee attached whose key is K, this returns K even if a different
            // fallback was stored. With no employee it returns the stored value, which may be
            // null.
            get => Employee?.EmployeeKey ?? _innerEmployeeKey;
            set
            {
                // Announces EmployeeKey rather than this property, because EmployeeKey is the
                // shown and serialized name. With an employee attached the event fires even though
                // EmployeeKey's value does not change.
                _innerEmployeeKey = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmployeeKey)));
            }
        }

        private DateTime _hiringDate;
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Data Admissão")]
        [Category("Dados de Admissão")]
        public DateTime HiringDate 
        {
            get => _hiringDate;
            set 
            {
                // Like most setters here, this raises even when the value is unchanged. Only
                // Selected, EarningStartYear, EarningsSuspensionYears, Imported and IsActive
                // compare first.
                _hiringDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HiringDate)));
            }
        }

        private string _hiringReason;
        [MappItem("HiringReason")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Motivo Admissão")]
        [Category("Dados de Admissão")]
        public string HiringReason 
        {
            get => _hiringReason;
            set 
            {
                _hiringReason = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HiringReason)));

            } 
        }


        /// <summary>
        /// A plain auto-property hidden from the grid and JSON. Setting it raises no change event
        /// and does not touch HiringReason; the other Inner properties below behave the same way.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public string InnerHiringReason { get; set; }

        private string _workLocation;
        [MappItem("WorkLocations")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Estabelecimento")]
        [Category("Dados de Processamento")]
        public string WorkLocation 
        {
            get => _workLocation;
            set 
            {
                _workLocation = value;
                
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorkLocation)));

            } 
        }

        private string _department;
        [MappItem("Departments")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Departamento")]
        [Category("Dados Profissionais")]
        public string Department
        {
            get => _department;
            set
            {
                _department = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Department)));

            } 
        }
        [Browsable(false)]
        [JsonIgnore]
        public string InnerDepartement { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerWorkLocation { get; set; }


        private string _nonWorkingDays;
        /// <summary>
        /// Required also rejects an empty string by default, and 21 characters fails the MaxLength
        /// check.
        /// </summary>
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Calendário")]
        [MaxLength(20, ErrorMessage = "O Calendário deverá ter no máximo 20 caracteres.")]
        [Category("Dados de Processamento")]
        public string NonWorkingDays 
        {
            get => _nonWorkingDays;
            set 
            {
                _nonWorkingDays = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NonWorkingDays)));

            } 
        }
        [Browsable(false)]
        [JsonIgnore]
        public string InnerNonWorkingDays { get; set; }

        /// <summary>
        /// A plain int with no range attribute, so validation accepts a negative value here.
        /// </summary>
        private int _trialPeriodDays;
        [DisplayName("Dias de Período Experimental")]
        [Category("Dados de Admissão")]
        public int TrialPeriodDays 
        {
            get => _trialPeriodDays;
            set 
            {
                _trialPeriodDays = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TrialPeriodDays)));

            } 
        }

        /// <summary>
        /// Stored as a byte, so only 0 to 255 fits; assigning an int needs an explicit cast.
        /// </summary>
        private byte _workTimeDuration;
        [DisplayName("Regime de Duração do Trabalho")]
        [Category("Dados de Processamento")]
        public byte WorkTimeDuration
        {
            get => _workTimeDuration;
            set 
            {
                _workTimeDuration = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorkTimeDuration)));

            } 
        }

        private HourlyWageFormulaEnumeration _hourlyWageFormula;
        [DisplayName("Fórmula de Salário Hora")]
        [Category("Dados de Processamento")]
        public HourlyWageFormulaEnumeration HourlyWageFormula
        {
            get => _hourlyWageFormula;
            set 
            {
                _hourlyWageFormula = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HourlyWageFormula)));

            } 
        }

        /// <summary>
        /// Left out of JSON on its own; it reaches JSON as "hourlyWage" through HourlyWageMoney.
        /// </summary>
        private decimal? _hourlyWage;
        [JsonIgnore]
        [DisplayName("Salário Hora (valor)")]
        [Category("Dados de Processamento")]
        public decimal? HourlyWage 
        {
            get => _hourlyWage;
            set 
            {
                _hourlyWage = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HourlyWage)));

            } 
        }


        /// <summary>
        /// Newtonsoft includes this private member because of JsonProperty. It is get-only and
        /// builds a new MoneyResource from HourlyWage on every read, null included. Reading JSON
        /// therefore never sets HourlyWage through it.
        /// </summary>
        [JsonProperty("hourlyWage")]
        [XmlIgnore]
        private MoneyResource HourlyWageMoney { get => new MoneyResource(HourlyWage); }

        private string _workRuleSet;
        [MappItem("WorkRuleSets")]
        [DisplayName("IRCT")]
        [MaxLength(20, ErrorMessage = "O IRCT deverá ter no máximo 20 caracteres.")]
        [Category("Dados de Processamento")]
        public string WorkRuleSet 
        {
            get => _workRuleSet;
            set 
            {
                _workRuleSet = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorkRuleSet)));

            } 
        }
        [Browsable(false)]
        [JsonIgnore]
        public string InnerWorkRuleSet { get; set; }


        /// <summary>
        /// Required plus MaxLength: empty fails, and so does anything longer than 20 characters.
        /// </summary>
        private string _paymentMethod;
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Forma Pagamento")]
        [MaxLength(20, ErrorMessage = "A Forma de Pagamento deverá ter no máximo 20 caracteres.")]
        [Category("Forma de Pagamento")]
        public string PaymentMethod 
        {
            get => _paymentMethod;
            set 
            {
                _paymentMethod = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PaymentMethod)));

            } 
        }

        private string _sWIFT;
        [DisplayName("SWIFT")]
        [MaxLength(20, ErrorMessage = "O Swift deverá ter no máximo 20 caracteres.")]
        [Category("Forma de Pagamento")]
        public string SWIFT 
        {
            get => _sWIFT;
            set 
            {
                _sWIFT = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SWIFT)));

            } 
        }

        /// <summary>
        /// Allows 100 characters, where the other code-like strings here stop at 20.
        /// </summary>
        private string _iBAN;
        [DisplayName("IBAN")]
        [MaxLength(100, ErrorMessage = "O IBAN deverá ter no máximo 100 caracteres.")]
        [Category("Forma de Pagamento")]
        public string IBAN 
        {
            get => _iBAN;
            set 
            {
                _iBAN = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IBAN)));

            } 
        }

        private DateTime _processingStartPeriod;
        [DisplayName("Período Inicial de Processamento")]
        [Category("Dados de Processamento")]
        public DateTime ProcessingStartPeriod 
        {
            get => _processingStartPeriod;
            set 
            {
                _processingStartPeriod = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProcessingStartPeriod)));

            }
        }

        /// <summary>
        /// Nullable, so a contract can have no end date; the default DateTime is not used for that
        /// case.
        /// </summary>
        private DateTime? _endDate;
        [DisplayName("Data de Fim")]
        [Category("Cessação")]
        public DateTime? EndDate 
        {
            get => _endDate;
            set 
            {
                _endDate = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EndDate)));

            } 
        }

        private string _leavingReason;
        [DisplayName("Motivo de Saída")]
        [MaxLength(20, ErrorMessage = "O Motivo de Saída deverá ter no máximo 20 caracteres.")]
        [Category("Cessação")]
        public string LeavingReason 
        {
            get => _leavingReason;
            set 
            {
                _leavingReason = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LeavingReason)));

            } 
        }


        /// <summary>
        /// Most fiscal fields from here on carry JsonIgnore, so they appear in the grid and in XML
        /// but not in JSON. TaxJurisdictionService, EarningStartYear and EarningsSuspensionYears
        /// are the fiscal fields that do reach JSON.
        /// </summary>
        private DateTime _periodStart;
        [DisplayName("Período Inicial")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public DateTime PeriodStart 
        {
            get => _periodStart;
            set 
            {
                _periodStart = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeriodStart)));

            } 
        }

        private DateTime? _periodEnd;
        [DisplayName("Período Final")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public DateTime? PeriodEnd 
        {
            get => _periodEnd;
            set 
            {
                _periodEnd = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeriodEnd)));

            } 
        }

        private TaxResidenceEnumeration _taxResidence;
        [DisplayName("Domicílio Fiscal")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public TaxResidenceEnumeration TaxResidence 
        {
            get => _taxResidence;
            set 
            {
                _taxResidence = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaxResidence)));

            }
        }

        private string _taxJurisdictionService;
        [DisplayName("Cód. Serviço de Finanças")]
        [MaxLength(20, ErrorMessage = "O Código de Serviço de Finanças deverá ter no máximo de 20 caracteres.")]
        [Category("Dados Fiscais")]
        public string TaxJurisdictionService {
            get => _taxJurisdictionService;
            set
            {
                _taxJurisdictionService = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaxJurisdictionService)));

            } 
        }

        private EarningTypeEnumeration _earningType;
        [DisplayName("Tipo de Rendimento")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public EarningTypeEnumeration EarningType 
        {
            get => _earningType;
            set 
            {
                _earningType = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarningType)));

            }
        }

        private FiscalStateEnumeration _fiscalState;

        [DisplayName("Estado Fiscal")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public FiscalStateEnumeration FiscalState 
        {
            get => _fiscalState;
            set 
            {
                _fiscalState = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FiscalState)));

            }
        }

        /// <summary>
        /// This field, and the counts and the fixed tax below, are bytes limited to 0 to 255 and
        /// carry no Range attribute.
        /// </summary>
        private byte _earningHolders;
        [DisplayName("Titulares de Rendimento")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public byte EarningHolders 
        {
            get => _earningHolders;
            set 
            {
                _earningHolders = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarningHolders)));

            } 
        }

        private byte _dependants;
        [DisplayName("Nº Dependentes")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public byte Dependants 
        {
            get => _dependants;
            set 
            {
                _dependants = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Dependants)));


            }
        }

        private byte _disabilityDegreeDependents;
        [DisplayName("Dependentes c/ Deficiência >= 60%")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public byte DisabilityDegreeDependents 
        {
            get => _disabilityDegreeDependents;
            set 
            {
                _disabilityDegreeDependents = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisabilityDegreeDependents)));

            } 
        }

        private byte _fixedTax;
        [DisplayName("Taxa Fixa")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public byte FixedTax 
        {
            get => _fixedTax;
            set 
            {
                _fixedTax = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FixedTax)));

            } 
        }


        private bool _disabilityDegreeHolder;
        [DisplayName("Deficiência >= 60%")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public bool DisabilityDegreeHolder 
        {
            get => _disabilityDegreeHolder;
            set 
            {
                _disabilityDegreeHolder = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisabilityDegreeHolder)));

            } 
        }

        private bool _secondHolderMajorEarning;
        [DisplayName("Segundo Tit. c/maioria Rendimentos Eng.")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public bool SecondHolderMajorEarning 
        {
            get => _secondHolderMajorEarning;
            set 
            {
                _secondHolderMajorEarning = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecondHolderMajorEarning)));

            } 
        }

        private bool _secondHolderDisabilityDegree;
        [DisplayName("Segundo Titular Deficiente >= 60%")]
        [Category("Dados Fiscais")]
        [JsonIgnore]
        public bool SecondHolderDisabilityDegree 
        {
            get => _secondHolderDisabilityDegree;
            set 
            {
                _secondHolderDisabilityDegree = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecondHolderDisabilityDegree)));

            } 
        }

        /// <summary>
        /// Validation accepts 0 through 2050 inclusive, so 2051 fails while the setter still stores
        /// it. The check against the current value means assigning the same year raises nothing.
        /// </summary>
        private int _earningStartYear;
        [DisplayName("Ano Início IRS Jovem")]
        [Category("Dados Fiscais")]
        [Range(0, 2050, ErrorMessage="Valor entre 0 e 2050")]
        public int EarningStartYear {
            get => _earningStartYear;
            set 
            {
                if (_earningStartYear != value)
                {
                    _earningStartYear = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarningStartYear)));
                }
            }
        }

        /// <summary>
        /// Validation accepts 0 through 50; the setter raises only on an actual change.
        /// </summary>
        private int _earningsSuspensionYears;
        [DisplayName("Anos Suspensão IRS Jovem")]
        [Category("Dados Fiscais")]
        [Range(0, 50, ErrorMessage="Valor entre 0 e 50")]
        public int EarningsSuspensionYears {
            get => _earningsSuspensionYears;
            set 
            {
                if (_earningsSuspensionYears != value)
                {
                    _earningsSuspensionYears = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarningsSuspensionYears)));
                }
            }
        }

        /// <summary>
        /// Required and limited to 20 characters, like the other mandatory code fields.
        /// </summary>
        private string _contractPostingProfile;
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Perfil Contabilistico")]
        [MaxLength(20, ErrorMessage = "O Perfil Contabilístico deverá ter no máximo 20 caracteres.")]
        [Category("Dados de Contabilidade")]
        public string ContractPostingProfile 
        {
            get => _contractPostingProfile;
            set 
            {
                _contractPostingProfile = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractPostingProfile)));

            } 
        }

        private string _profession;
        [MappItem("Professions")]
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Properties.Resources))]
        [DisplayName("Profissão")]
        [MaxLength(20, ErrorMessage = "A Profissão deverá ter no máximo 20 caracteres.")]
        [Category("Dados Profissionais")]
        public string Profession {
            get => _profession;
            set
            {
                _profession = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Profession)));

            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerProfession { get; set; }

        private string _professionalCategory;
        [MappItem("ProfessionalCategories")]
        [DisplayName("Categoria Profissonal")]
        [MaxLength(20, ErrorMessage = "A Categoria Profissional deverá ter no máximo 20 caracteres.")]
        [Category("Dados Profissionais")]
        public string ProfessionalCategory 
        {
            get => _professionalCategory;
            set 
            {
                _professionalCategory = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProfessionalCategory)));

            } 
        }


        [Browsable(false)]
        [JsonIgnore]
        public string InnerProfessionalCategory { get; set; }

        /// <summary>
        /// Kept as raw text. Newtonsoft writes it as an escaped string value rather than a nested
        /// object.
        /// </summary>
        [Browsable(false)]
        public string DimensionAllocationJson { get; set; }


        /// <summary>
        /// These collections start as empty lists, so they are never null unless a caller assigns
        /// null. XmlIgnore is needed because XmlSerializer cannot handle interface-typed members.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public ICollection<ContractsPlan> ContractualPlans { get; set; } = new List<ContractsPlan>();

        [Browsable(false)]
        [XmlIgnore]
        public ICollection<ContractsDeduction> ContractDeductions { get; set; } = new List<ContractsDeduction>();

        [Browsable(false)]
        [XmlIgnore]

        public ICollection<ContractsEarning> ContractEarnings { get; set; } = new List<ContractsEarning>();

        [Browsable(false)]
        [XmlIgnore]
        public ICollection<ContractsBenefitAccount> ContractBenefitAccounts { get; set; } = new List<ContractsBenefitAccount>();

        /// <summary>
        /// A concrete List without XmlIgnore, so, unlike the interface collections above, it goes
        /// into XML as well as JSON.
        /// </summary>
        [Browsable(false)]
        public List<TaxDataContractPeriod> TaxDataContractPeriods { get; set; } = new List<TaxDataContractPeriod>();

        /// <summary>
        /// Shown read-only in the grid only; the public setter still lets code mark the contract.
        /// It raises only on a real change and is kept out of both JSON and XML.
        /// </summary>
        [Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
        [JsonIgnore]
        [DisplayName("Integrado")]
        [ReadOnly(true)]
        [XmlIgnore]
        [Category("Geral")]
        public bool Imported
        {
            get => _imported; set
            {
                if (_imported != value)
                {
                    _imported = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Imported)));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Imported. This class does not derive it from EndDate or any
        /// other field; it holds whatever is assigned.
        /// </summary>
        [JsonIgnore]
        [DisplayName("Ativo")]
        [ReadOnly(true)]
        [XmlIgnore]
        [Category("Geral")]
        public bool IsActive
        {
            get => _isActive; set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
                }
            }
        }

        /// <summary>
        /// An auto-property with no change event, so bound views do not refresh when it changes. It
        /// is kept out of XML but still written to JSON.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public ContractStateEnumeration ContractState { get; set; }

        private bool _imported;
        private bool _isActive;
        /// <summary>
        /// Read only when no Employee is attached; otherwise the attached employee's key shadows
        /// it.
        /// </summary>
        private string _innerEmployeeKey;
    }
}

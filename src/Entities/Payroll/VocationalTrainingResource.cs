/*
 * Holds one vocational training record for a contract, with dates, a duration and a set of coded
 * classifications. It is serialized to JSON under explicit camelCase names and reports changes
 * through INotifyPropertyChanged. Coded fields pass each assigned value through GetKey before
 * storing it, so reading one back returns that result. The record follows a live Contract whose
 * key overrides the locally stored one. With AutoSelectDependencies on, selecting the record
 * selects the contract, and the contract's Selected changes are copied back. The constructor
 * starts the dates and duration filled, and ContractKey with TrainingArea form the record's [Key].
 */
using Ixriren.HumanResources.GotoPayroll.Converters;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;


namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
	[System.ComponentModel.Description("Formação Profissional")]
	public class VocationalTrainingResource : INotifyPropertyChanged, ISelectable
	{
		#region Selector
		/// <summary>
		/// Starts true, so new records count as selected.
		/// </summary>
		private bool _selecionado = true;

		[System.ComponentModel.DisplayName("Selecionado")]
		[System.ComponentModel.Category("Geral")]
		[JsonIgnore]
		public bool Selected
		{
			get
			{
				return _selecionado;
			}
			set
			{
				// Skipping unchanged values stops the record and its contract from bouncing
				// Selected back and forth.
				if (_selecionado != value)
				{
					_selecionado = value;
					RaisePropertyChanged("Selected");
					// Propagates upward only for true: clearing the record leaves its contract
					// selected.
					if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null && !Contract.Selected)
						Contract.Selected = true;
				}
			}
		}
		#endregion



		#region Atributos

		/// <summary>
		/// Assign through the Contract property so the subscription held in _contractChanged stays
		/// in step with this field.
		/// </summary>
		private Contract _contract;
		/// <summary>
		/// The handler currently attached to _contract, kept so the identical delegate can be
		/// removed later.
		/// </summary>
		private PropertyChangedEventHandler _contractChanged;
		private bool _imported;
		/// <summary>
		/// Fallback key, read only when no contract key is available.
		/// </summary>
		private string _innerContractKey;
		private string _trainingArea;
		private string _trainingInitiative;
		private string _trainingSchedule;
		private string _trainingType;
		private string _trainingQualificationLevel;
		private string _trainingEntityType;
		private string _trainingEntity;
		private string _certificationType;
		private string _trainingReferencePeriod;
		private string _designation;
		private string _evaluation;
		private decimal? _duration;
		private DateTime? _endDate;
		private DateTime? _startDate;
		#endregion

		/// <summary>
		///  Constructor
		/// </summary>
		public VocationalTrainingResource()
		{
			#region Alterar se necessário
			// The fields are still null here, so each ?? always takes the right side: both dates
			// become the local current time. JSON deserialization that supplies these fields then
			// overwrites them with the supplied values.
			StartDate = StartDate ?? DateTime.Now;
			EndDate = EndDate ?? DateTime.Now;
			// new decimal() is 0, so Duration starts at 0 rather than null.
			Duration = Duration ?? new decimal();
			#endregion
		}



		#region Propriedades

		/// <summary>
		/// Null when no contract is set; a record loaded with only InnerContractKey has no
		/// company.
		/// </summary>
		[System.ComponentModel.DisplayName("Empresa")]
		[System.ComponentModel.Category("Geral")]
		[System.ComponentModel.Browsable(false)]
		[JsonProperty("company")]
		public string Company => Contract?.Company;

		/// <summary>
		/// Contrato
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[JsonIgnore]
		[XmlIgnore]
		public Contract Contract
		{
			get { return _contract; }
			// The previous contract's handler is removed first, and null detaches the record.
			set
			{
				// Detaches from the previous contract so it stops driving this record and no
				// longer holds a reference to it.
				if (_contract != null) _contract.PropertyChanged -= _contractChanged;
				_contract = value;
				// The lambda captures value, the contract just assigned. Assigning the contract
				// raises no ContractKey notification here; only later key changes from the
				// contract, or from InnerContractKey, do.
				if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
				{
					// Copies the contract's Selected in both directions, so clearing the contract
					// clears the record.
					if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == nameof(Selected))
						Selected = value.Selected;
					// Re-raises ContractKey because it is derived from the contract's own key.
					if (e.PropertyName == nameof(ContractKey))
						RaisePropertyChanged(nameof(ContractKey));
				};
			}
		}

		/// <summary>
		/// Contrato
		/// </summary>
		[System.ComponentModel.DisplayName("Contrato")]
		[Key]
		[System.ComponentModel.Category("Geral")]
		[JsonProperty("contract")]
		public virtual string ContractKey => InnerContractKey;

		/// <summary>
		/// Contrato Interno
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[JsonIgnore]
		public string InnerContractKey
		{
			// Example: a contract keyed "K1" gives "K1" even if "K0" was stored; with no contract,
			// this returns "K0".
			get => Contract?.ContractKey ?? _innerContractKey;
			// Notifies ContractKey, the property that views bind to and that JSON writes as
			// "contract".
			set { _innerContractKey = value; RaisePropertyChanged("ContractKey"); }
		}

		/// <summary>
		/// Área da Formação
		/// </summary>
		[MappItem("TrainingArea")]
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingAreas")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Área da Formação")]
		[Key]
		[System.ComponentModel.Category("Formação")]
		[JsonProperty("trainingArea")]
		public string TrainingArea
		{
			get => _trainingArea;
			set
			{
				// Stores GetKey's result rather than the raw value, so reading back may differ
				// from what was assigned. Because TrainingArea is part of the [Key], changing it
				// changes the record's identity.
				_trainingArea = value.GetKey();
				RaisePropertyChanged(nameof(TrainingArea));
			}
		}

		/// <summary>
		/// Área da Formação Interno
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[JsonIgnore]
		public string InnerTrainingArea { get; set; }


		/// <summary>
		/// Designação
		/// </summary>
		[JsonProperty("designation")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Designação")]
		[System.ComponentModel.Category("Formação")]
		public string Designation
		{
			get => _designation;
			// Free text, stored as given.
			set { _designation = value; RaisePropertyChanged(nameof(Designation)); }
		}

		/// <summary>
		/// Data de Início
		/// </summary>
		[JsonProperty("startDate")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Data de Início")]
		[System.ComponentModel.Category("Formação")]
		public DateTime? StartDate
		{
			get => _startDate;
			// StartDate and EndDate are set independently; nothing here keeps StartDate before
			// EndDate or ties Duration to the two dates.
			set { _startDate = value; RaisePropertyChanged(nameof(StartDate)); }
		}

		/// <summary>
		/// Data de Fim
		/// </summary>
		[JsonProperty("endDate")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Data de Fim")]
		[System.ComponentModel.Category("Formação")]
		public DateTime? EndDate
		{
			get => _endDate;
			set { _endDate = value; RaisePropertyChanged(nameof(EndDate)); }
		}

		/// <summary>
		/// Duração
		/// </summary>
		[JsonProperty("duration")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Duração")]
		[System.ComponentModel.Category("Formação")]
		public decimal? Duration
		{
			get => _duration;
			// Starts at 0 from the constructor, but null can still be assigned later.
			set { _duration = value; RaisePropertyChanged(nameof(Duration)); }
		}

		/// <summary>
		/// Horário da Formação
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingSchedules")]
		[JsonProperty("trainingSchedule")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Horário da Formação")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingSchedule
		{
			get => _trainingSchedule;
			// Uses the same GetKey step as TrainingArea, and every coded setter below follows it
			// too.
			set { _trainingSchedule = value.GetKey(); RaisePropertyChanged(nameof(TrainingSchedule)); }
		}

		/// <summary>
		/// Modalidade de Formação
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingTypes")]
		[JsonProperty("trainingType")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Modalidade de Formação")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingType
		{
			get => _trainingType;
			set { _trainingType = value.GetKey(); RaisePropertyChanged(nameof(TrainingType)); }
		}

		/// <summary>
		/// Iniciativa de Formação
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingInitiatives")]
		[JsonProperty("trainingInitiative")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Iniciativa de Formação")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingInitiative
		{
			get => _trainingInitiative;
			set { _trainingInitiative = value.GetKey(); RaisePropertyChanged(nameof(TrainingInitiative)); }
		}

		/// <summary>
		/// Nível de Qualificação
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingQualificationLevels")]
		[JsonProperty("trainingQualificationLevel")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Nível de Qualificação")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingQualificationLevel
		{
			get => _trainingQualificationLevel;
			set { _trainingQualificationLevel = value.GetKey(); RaisePropertyChanged(nameof(TrainingQualificationLevel)); }
		}

		/// <summary>
		/// Tpo de Entidade Formadora
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingEntities")]
		[JsonProperty("trainingEntityType")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Tpo de Entidade Formadora")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingEntityType
		{
			get => _trainingEntityType;
			set { _trainingEntityType = value.GetKey(); RaisePropertyChanged(nameof(TrainingEntityType)); }
		}

		/// <summary>
		/// Entidade Formadora
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("businessCore/parties")]
		[JsonProperty("trainingEntity")]
		[System.ComponentModel.DisplayName("Entidade Formadora")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingEntity
		{
			get => _trainingEntity;
			// Optional, unlike the other coded fields, and drawn from a different Source, yet
			// still passed through GetKey.
			set { _trainingEntity = value.GetKey(); RaisePropertyChanged(nameof(TrainingEntity)); }
		}

		/// <summary>
		/// Tipo de Certificado
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/certificationTypes")]
		[JsonProperty("certificationType")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Tipo de Certificado")]
		[System.ComponentModel.Category("Formação")]
		public string CertificationType
		{
			get => _certificationType;
			set { _certificationType = value.GetKey(); RaisePropertyChanged(nameof(CertificationType)); }
		}

		/// <summary>
		/// Período de Referência da Formação
		/// </summary>
		[TypeConverter(typeof(OtherMappingsConverter))]
		[Source("people/trainingReferencePeriods")]
		[JsonProperty("trainingReferencePeriod")]
		[Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
		[System.ComponentModel.DisplayName("Período de Referência da Formação")]
		[System.ComponentModel.Category("Formação")]
		public string TrainingReferencePeriod
		{
			get => _trainingReferencePeriod;
			set { _trainingReferencePeriod = value.GetKey(); RaisePropertyChanged(nameof(TrainingReferencePeriod)); }
		}

		/// <summary>
		/// Avaliação
		/// </summary>
		[JsonProperty("evaluation")]
		[System.ComponentModel.DisplayName("Avaliação")]
		[System.ComponentModel.Category("Formação")]
		public string Evaluation
		{
			get => _evaluation;
			// Free text, stored as given without GetKey.
			set { _evaluation = value; RaisePropertyChanged(nameof(Evaluation)); }
		}



		#region controlo interno

		[System.ComponentModel.DisplayName("Integrado")]
		[System.ComponentModel.Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
		[JsonIgnore]
		[XmlIgnore]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("Geral")]
		public bool Imported
		{
			get { return _imported; }
			set
			{
				// Raises only on an actual change. The property is excluded from JSON and XML, so
				// it holds run-time state only.
				if (_imported == value) return;
				_imported = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imported"));
			}
		}
		#endregion
		#endregion


		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		private void RaisePropertyChanged(string propertyName)
		{
			// Does nothing when there are no subscribers.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}

/*
 * Represents one code-mapping row shown in a property grid: a source code and description and a
 * target code picked through a converter. Setting To normalizes the value, looks it up in the
 * options that Mapp.Items holds under this row's Key, fills TargetDescription from the match, and
 * clears the validity and import flags so the row must be checked again. ValidateMappingAsync
 * checks the row against a service and reports through a callback. GetEndpoint builds the service
 * address for the target code.
 */
using Ixriren.HumanResources.GotoPayroll.Converters;
using Ixriren.HumanResources.GotoPayroll.Engines;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
  public class MappItem : INotifyPropertyChanged
  {
    private string _to;
    private string _targetDescription;
    private bool _imported = false;

    [DisplayName("Código Original")]
    [ReadOnly(true)]
    [Category("ERP Desktop")]
    public string From { get; set; }

    [DisplayName("Descrição")]
    [ReadOnly(true)]
    [Category("ERP Desktop")]
    public string Description { get; set; }

    [TypeConverter(typeof(MappingsConverter))]
    [DisplayName("Código Destino")]
    [ReadOnly(false)]
    [Category("ERP Cloud")]
    public string To
    {
      get
      {
        return _to;
      }
      set
      {
        //Recebe a chave apenas
        _to = value.GetKey().ToNaturalKey();
        // Lookup runs only when Key is set and has an option list; otherwise the normalized value
        // is kept and TargetDescription keeps its old value.
        if (Key != null && Mapp.Items.ContainsKey(Key))
        {
          var found = Mapp.Items[Key]?.FirstOrDefault(e => e.Key == _to);
          if (found != null)
          {
            _to = found.Key;
            TargetDescription = found.Name;
          }
          else
          {
            // An unmatched code is kept only on editable rows; on other rows both the code and its
            // description are cleared.
            if (IsEditable)
            {
              TargetDescription = null;
            }
            else
            {
              _to = null;
              TargetDescription = null;
            }
          }
        }

        // Every assignment marks the row unchecked, so the next ValidateMappingAsync call rechecks
        // it instead of returning early.
        IsValid = false;
        Imported = false;

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(To)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TargetDescription)));
      }
    }

    [DisplayName("Descrição Destino")]
    [ReadOnly(true)]
    [Category("ERP Cloud")]
    [XmlIgnore]
    public string TargetDescription
    {
      get
      {
        return _targetDescription;
      }
      set
      {
        _targetDescription = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TargetDescription)));
      }
    }


    [Browsable(false)]
    [XmlIgnore]
    public string Key { get; set; }

    [Browsable(false)]
    [XmlIgnore]
    public bool StoredItem { get; set; }

    [Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
    [Browsable(false)]
    [XmlIgnore]
    public bool Imported
    {
      get { return _imported; }
      set { _imported = value; }
    }

    [Browsable(false)]
    [XmlIgnore]
    public bool IsValid { get; set; }

    [Browsable(false)]
    [XmlIgnore]
    public bool IsEditable { get; set; }

    [Browsable(false)]
    [XmlIgnore]
    public string DefaultValue { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    internal async Task ValidateMappingAsync(Context _context, string service, Action<string> callback, CancellationTokenSource cancellationToken)
    {
      if (cancellationToken.IsCancellationRequested)
      {
        throw new TaskCanceledException();
      }

      // Rows already marked valid are skipped; the To setter is what clears this flag.
      if (IsValid)
      {
        return;
      }

      // A row with no service has nothing to check against, so it counts as valid.
      if (string.IsNullOrWhiteSpace(service))
      {
        IsValid = true;
        return;
      }

      if (string.IsNullOrWhiteSpace(To))
      {
        callback($"\t'{From} - {Description}' não tem mapeamento.");
        IsValid = false;
        return;
      }

      // When the service reports no match, editable rows pass with a notice and other rows fail;
      // in both cases the callback receives a message.
      var exists = await _context.Connector.ExistsAsync(service, _context.Subscription, cancellationToken.Token);
      if (!exists)
      {
        if (IsEditable)
        {
          IsValid = true;
          callback($"\t'{To} - {Description}' vai ser automaticamente criado no People.");
        }
        else
        {
          callback($"\t'{To} - {Description}' não existe no People.");
          IsValid = false;
        }

        return;
      }

      IsValid = true;
    }

    public string GetEndpoint(string service, Context _context)
    {
      if (string.IsNullOrWhiteSpace(service))
      {
        return string.Empty;
      }

      // Without a {key} placeholder, the code is appended as the last segment: "a/b/" with To "X"
      // becomes "a/b/X".
      if (!service.Contains("{key}"))
      {
        service = $"{service.TrimEnd('/')}/{To}";
      }

      var replace = service.Replace("{key}", To);
      // Company and country values come from the context parameters, so TargetRoseCompany must be
      // set before this is called.
      replace = replace.Replace("{company}", _context.Parameters.TargetRoseCompany.Codigo);
      replace = replace.Replace("{country}", _context.Parameters.CountryKey);

      return replace;
    }
  }
}

/*
 * Holds, as read-only string properties, the SQL Server query texts that read employees,
 * contracts, deductions, earnings, benefit balances, absences, vacations, extra payments,
 * trainings and cost allocations from the source payroll tables. Every text carries $$NAME$$
 * tokens. Some sit inside quoted literals and some stand bare in numeric comparisons, so the
 * caller must replace all of them with values before the text can run. The version number given to
 * the constructor is kept for the object's lifetime. Five properties build their text by
 * interpolation and call Is1010 on every read to switch tables, columns or whole UNION branches.
 * Nearly every query repeats the same employee filter: situation type not 2, and no leaving date
 * or one not before the $$DATAINICIO$$ literal.
 */
using System.Linq;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
    /// <summary>
    /// Holds no state except the version, so reading one property never changes what another
    /// returns, and the properties can be read in any order.
    /// </summary>
    public class QuerysHelper
    {
        /// <summary>
        /// Set once in the constructor and read only by Is1010. It has no setter, so the SQL
        /// variant chosen by the interpolated properties cannot change after construction.
        /// </summary>
        private int ErpVersion { get; }

        /// <summary>
        /// Any integer is accepted. Every value other than 101 selects the non-101 branch of each
        /// version-dependent query.
        /// </summary>
        public QuerysHelper(int version)
        {
            // Stored as given, with no range check.
            ErpVersion = version;
        }

        /// <summary>
        /// True only when the stored version is exactly 101. Every other value, including 0 or a
        /// negative number, gives false.
        /// </summary>
        public bool Is1010()
        {
            return ErpVersion == 101;
        }

        #region Informacionais
        // Demographic Import Querys 

        public string QueryEmployees
        {
            // Returns one row per employee who passes the shared filter. Because S.Tipo is tested
            // in WHERE, an employee with no matching Situacoes row gets a NULL type, the test is
            // unknown, and the employee drops out. Country falls back to $$COUNTRYKEY$$ when Pais
            // is NULL or empty. The document subquery unpivots the four identity columns into
            // types 1 to 4, skipping empty ones, numbers them per employee by type and keeps
            // number 1, so the lowest type present wins: an employee with a passport and a
            // residence card reports type 2. With no document at all, IdDocType becomes 0 and the
            // other document columns are NULL.
            get =>
            @"SELECT 
        EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
        Name = F.Nome,
        SearchTerm = F.NomeAbreviado,
        CompanyTaxID = F.NumContr,
		NISS = F.NumBeneficiario,
        Country = ISNULL(NULLIF(F.Pais,''), '$$COUNTRYKEY$$'),
        ElectronicMail = F.Email,
        WebsiteUrl = NULL,
        Mobile = F.Telemovel,
        Telephone = F.Telefone,
        Gender = CASE F.Sexo WHEN 0 THEN 3 WHEN 1 THEN 2 ELSE 1 END,
        BirthDate = F.DataNascimento,
        Position = F.CargoPrincipal,
        PostalZone = F.CodPostal1,
        CityName = F.Localidade,
        BuildingNumber = NULL,
        StreetName = F.Morada,
        IdDocType = IsNull(D.IdDocType, 0), 
        IdDocNumber = D.IdDocNumber,
        IdDocValidity = D.IdDocValidity,
        IdDocIssueLocation = D.IdDocIssueLocation,
        IdDocIssueDate = D.IdDocIssueDate,
		Nationality = F.Nacionalidade
        FROM Funcionarios F
	         LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
	         LEFT JOIN (SELECT Codigo, IdDocType, IdDocNumber, IdDocValidity, IdDocIssueLocation, IdDocIssueDate, DocNo = ROW_NUMBER() OVER (PARTITION BY Codigo ORDER BY IdDocType)
		        FROM
		        (
			        SELECT Codigo, IdDocType = 1, IdDocNumber = F.NumBI, IdDocValidity = F.DataValidadeBI, IdDocIssueLocation = F.LocalEmBi, IdDocIssueDate = F.DataEmBi
			        FROM Funcionarios F -- NationalIdentification
			        WHERE NULLIF(F.NumBI, '') IS NOT NULL
			        UNION ALL
			        SELECT Codigo, IdDocType = 2, IdDocNumber = F.NumPassaporte, IdDocValidity = F.DataValidadePassaporte, IdDocIssueLocation = F.LocalEmPassaporte, IdDocIssueDate = F.DataEmPassaporte
			        FROM Funcionarios F -- Passport
			        WHERE NULLIF(F.NumPassaporte, '') IS NOT NULL
			        UNION ALL
			        SELECT Codigo, IdDocType = 3, IdDocNumber = F.NumIE, IdDocValidity = F.DataValidadeIE, IdDocIssueLocation = F.LocalEmIE, IdDocIssueDate = F.DataEmIE
			        FROM Funcionarios F -- ForeignIdentification
			        WHERE NULLIF(F.NumIE, '') IS NOT NULL
			        UNION ALL
			        SELECT Codigo, IdDocType = 4, IdDocNumber = F.CartaoResidente, IdDocValidity = F.DataValidadeCR, IdDocIssueLocation = F.LocalEmCR, IdDocIssueDate = F.DataEmissaoCR
			        FROM Funcionarios F -- ResidenceAuthorization
			        WHERE NULLIF(F.CartaoResidente, '') IS NOT NULL
		        ) D) D ON F.Codigo = D.Codigo AND D.DocNo = 1
        WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
";
        }

        /// <summary>
        /// Payment method names come from the $$CHEQUE$$, $$NUMERARIO$$ and $$TRANSFERENCIA$$
        /// tokens. Any other Forma value, or no active default payment row for the employee, leaves
        /// PaymentMethod, SWIFT and IBAN NULL.
        /// </summary>
        public string QueryContracts
        {
            // The HF subquery finds each employee's latest schedule start with FIRST_VALUE over
            // descending DataInicio, then joins back to keep the schedules starting that day; if
            // two schedules share that start, the employee appears once per schedule.
            // ProcessingStartPeriod is the first day of the configured month, or the admission
            // date when hiring falls on or after it: a hire on the 10th of that month yields the
            // 10th. A NULL CodIRS counts as 0, giving EarningType 1, FiscalState 2 and no holder
            // disability. CTGERAL is a TOP 1 cross join, so if it returns no row the whole result
            // is empty. NonWorkingDays prefers the establishment calendar over CTGERAL.
            get => @"SELECT 
			Company = '$$TARGETROSECOMPANY$$',
			EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo,
			HiringDate = F.DataAdmissao,
			HiringReason = F.MotivoAdmissao,
			WorkLocation = F.CodEstabelecimento,
			TrialPeriodDays = F.PeriodoExp,
			WorkTimeDuration = COALESCE(R.RegimeDuracao, 1)  , -- 1 - Tempo Completo. 2 - Tempo Parcial.
			HourlyWageFormula = 1, -- Regular (calculado com base nas remunerações base).
			HourlyWage = NULL,
			PaymentMethod = CASE FP.Forma 
								WHEN 0 THEN '$$CHEQUE$$'
								WHEN 1 THEN '$$NUMERARIO$$'
								WHEN 2 THEN '$$TRANSFERENCIA$$'
								ELSE NULL
							END,
			SWIFT = FP.Swift,
			IBAN = FP.IBAN,
			ProcessingStartPeriod = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
			EndDate = NULL,
			LeavingReason = NULL,
			PeriodStart  = F.DataAdmissao,
			PeriodEnd = NULL,
			TaxResidence = CASE F.DomicilioFiscal
								WHEN 0 THEN 1 -- CONTINENTE
								WHEN 1 THEN 2 -- AÇORES
								WHEN 2 THEN 3 -- MADEIRA
								WHEN 3 THEN 4 -- NÃO RESIDENTE
								ELSE NULL
							END,
			TaxJurisdictionService = RP.Bairro,
			EarningType = CASE WHEN ISNULL(F.CodIRS,0) < 7 THEN 1 ELSE 2 END, -- Até à 6ª tabela de IRS é de trabalho dependente. A partir daí é de pensões
			FiscalState = CASE WHEN ISNULL(F.CodIRS,0) IN (0,1,4,7,10,13) THEN 2 ELSE 1 END, -- 1 - Casado ou em União de Facto. 2 - Outros.
			EarningHolders = CASE WHEN ISNULL(F.CodIRS,0) IN (3,6,9,12) THEN 2 ELSE 1 END,
			Dependants = F.TotalDependentes,
			DisabilityDegreeDependents = F.TotalDepDeficientes,
			FixedTax = F.IRSFixo,
			DisabilityDegreeHolder = CASE WHEN ISNULL(F.CodIRS,0) IN (0,1,2,3,7,8,9) THEN 'FALSE' ELSE 'TRUE' END,
			SecondHolderMajorEarning = 'FALSE',
			SecondHolderDisabilityDegree = 'FALSE',
			ContractPostingProfile = CASE WHEN F.PertenceOrgaosSoc = 1 THEN 'MOE' ELSE 'PES' END,
            NonWorkingDays = COALESCE(CT.Calendario, CTGERAL.Calendario),
            Profession = F.Profissao,
            ProfessionalCategory = F.Categoria,
            WorkRuleSet = F.Instrumento, 
			Department = F.CodDepartamento,
			EarningStartYear = F.AnoIRSJovem,
			EarningsSuspensionYears = F.AnosSuspensaoIRSJovem
		FROM Funcionarios F
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			LEFT JOIN (SELECT DISTINCT FH.Funcionario, FH.Horario 
						FROM FuncHorarios FH
						INNER JOIN (SELECT DISTINCT Funcionario, first_value(DataInicio) OVER (PARTITION BY Funcionario ORDER BY DataInicio DESC) DataInicio
						FROM FuncHorarios) M ON M.Funcionario = FH.Funcionario AND M.DataInicio = FH.DataInicio) HF ON HF.Funcionario = F.Codigo
			LEFT JOIN HorariosTrabalho H ON H.Horario = HF.Horario
			LEFT JOIN RegimesDuracaoTrab R ON R.RegimeDTrab = H.RegimeDTrab
			LEFT JOIN FuncFormasPagamento FP ON FP.Funcionario = F.Codigo AND FP.Activo = 1 AND FP.[Default] = 1
			LEFT JOIN RepFinancas RP ON RP.RepFinanca = F.CodRepFinancas
            LEFT JOIN Estabelecimentos E ON F.CodEstabelecimento = E.Estabelecimento
            LEFT JOIN BAS_CalendariosTrabalho CT ON E.CalendarioTrabalho = CT.CalendarioTrabalho
            CROSS JOIN (
	            SELECT TOP 1 CT.Calendario
	            FROM	ParametrosBAS PB
			            INNER JOIN BAS_CalendariosTrabalho CT ON PB.CalendarioTrabalho = CT.CalendarioTrabalho) CTGERAL
		WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		";
        }

        #region Dados cumulativos Período Anterior

        /// <summary>
        /// Rebuilds, per employee, the deduction totals already processed in the configured year
        /// before the start month. The output is grouped and ordered by employee, deduction and
        /// earning code, and the currency is fixed to EUR.
        /// </summary>
        public string QueryContractsCumulated
        {
            // Three branches pair each deduction movement (TipoTabela 3) with the earning
            // movements that share its NumProc: one for the IRS code, one for the Social Security
            // code, and one for CGA. The Social Security code is renamed to code + 'SS' + regime,
            // the same key QueryContractsDeductions builds. Each branch keeps only earnings with a
            // nonzero subject amount. The outer GROUP BY merges the branches, and ExemptValue is
            // base minus subject, e.g. base 1000 and subject 800 give 200. In the IRS branch the
            // deduction amount is joined once per earning line, so it is counted only on IdLinha
            // 1: a 150 deduction over three earning lines sums to 150, not 450.
            get => @"SELECT 
	Company = '$$TARGETROSECOMPANY$$', 
	EmployeeKey, 
	[Year], -- *** Ano da data de início de arranque config. no utilitário
	Deduction,
	EarningNature,
	BaseValue = SUM(BaseValue),
	SubjectValue = SUM(SubjectValue),
	ExemptValue = SUM(BaseValue)-SUM(SubjectValue),
	FreeValue = SUM(FreeValue),
	EmployeeValue =SUM(EmployeeValue),
	CompanyValue = SUM(CompanyValue),
	Currency = 'EUR'
			
FROM (
	SELECT 
		EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
		[Year] = $$YEAR$$, -- *** Ano da data de início de arranque config. no utilitário
		Deduction = M.CodMov,
		EarningNature = MR.CodMov,
		BaseValue = SUM(MR.Valor),
		SubjectValue = SUM(MR.ValorIrsAli),
		FreeValue = 0,
		EmployeeValue = SUM(CASE WHEN MR.IdLinha = 1 THEN M.Valor ELSE 0 END), -- Coloca o valor do desconto de IRS só na 1ª linha porque não existe a informação do desconto por remuneração 
		CompanyValue = 0
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$') AND
		M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorIrsAli <> 0
		AND M.CodMov = P.CodIRS
	GROUP BY F.Codigo, M.CodMov, MR.CodMov
	UNION ALL
	SELECT 
		EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
		[Year] = $$YEAR$$, -- *** Ano da data de início de arranque config. no utilitário
		Deduction = CASE WHEN M.CodMov = P.CodSegSocial THEN RTRIM(LTRIM(P.CodSegSocial)) + 'SS' + RTRIM(LTRIM(SS.SegSocial)) ELSE M.CodMov END,
		EarningNature = MR.CodMov,
		BaseValue = SUM(MR.Valor),
		SubjectValue = SUM(MR.ValorSujeitoSegSocial),
		FreeValue = 0,
		EmployeeValue = SUM(MR.ValorSegSocialFuncionario),
		CompanyValue = SUM(MR.ValorSegSocialEntPatronal)
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		INNER JOIN SegSocial SS ON M.SegSocial = SS.SegSocial
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		AND M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorSujeitoSegSocial <> 0
		AND M.CodMov = P.CodSegSocial
	GROUP BY F.Codigo, CASE WHEN M.CodMov = P.CodSegSocial THEN RTRIM(LTRIM(P.CodSegSocial)) + 'SS' + RTRIM(LTRIM(SS.SegSocial)) ELSE M.CodMov END, MR.CodMov
	UNION ALL
	SELECT 
		EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
		[Year] = $$YEAR$$, -- *** Ano da data de início de arranque config. no utilitário
		Deduction = M.CodMov,
		EarningNature = MR.CodMov,
		BaseValue = SUM(MR.Valor),
		SubjectValue = SUM(MR.ValorSujeitoCGA),
		FreeValue = 0,
		EmployeeValue = SUM(MR.ValorCGAFuncionario),
		CompanyValue = SUM(MR.ValorCGAEntPatronal)
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		AND M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorSujeitoCGA <> 0
		AND M.CodMov = P.CodDescCGA
	GROUP BY F.Codigo, M.CodMov, MR.CodMov
	) AC
GROUP BY 	EmployeeKey, 
	[Year], 
	Deduction,
	EarningNature
ORDER BY EmployeeKey, Deduction, EarningNature


";
        }

        /// <summary>
        /// The text is rebuilt on each read. For version 101, the union code comes from the
        /// employee's Sindicatos row, and an ADSE branch carrying its own trailing UNION ALL is
        /// inserted so the chain stays valid. Otherwise the parameter union code is used and no
        /// ADSE rows appear. The last branch copies the employee's own deduction lines still open
        /// at the start month; a missing end month counts as 1. Its PeriodStart compares
        /// year*100+month, so with start month 5 a line beginning in month 7 of that year keeps its
        /// own first day. PeriodEnd is a year-month text that defaults to month 12.
        /// </summary>
        public string QueryContractsDeductions
        {
            // The IRS CASE is evaluated in order, so a non-resident DomicilioFiscal of 3 or 4 wins
            // over any RegimeExRes value, and the parameter IRS code is used only when nothing
            // matches. A nonzero IRSFixo makes the row a percentage deduction (CalculationKind 2)
            // carrying that rate; otherwise the kind is inherited. The IRS row exists only when
            // CodIRS or IRSFixo is nonzero, and NULL in both yields no row. Social Security rows
            // need a SegSocial match, and CGA rows need a non-empty CGA field. The insurance row
            // appears whenever CodSeguro is not NULL, and each linked pension fund adds a row.
            get => $@"SELECT * 
		FROM (
			--Dedução de IRS
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Deduction = CASE 
					WHEN F.DomicilioFiscal = 3	THEN '$$IRSNAORESIDENTE$$' -- Não Residente
					WHEN F.DomicilioFiscal = 4	THEN '$$IRSNAORESIDENTEEXCLUSIVO$$' -- Não Residente Exclusividade
					WHEN F.RegimeExRes = 1		THEN '$$IRSEXRESIDENTE$$' -- Ex-Residente
					WHEN F.RegimeExRes = 2		THEN '$$IRSJOVEM$$' -- IRS Jovem
					WHEN F.RegimeExRes = 6		THEN '$$IRSJOVEM2022$$' -- IRS Jovem (OE 2022)
					WHEN F.RegimeExRes = 12		THEN '$$IRSJOVEM2023$$' -- IRS Jovem (OE 2023)
				ELSE RTRIM(LTRIM(P.Codirs)) END, -- Mapeamento entre os descontos/REGIME SEG. SOCIAL
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = CASE WHEN F.IRSFixo <> 0 THEN 2 ELSE 0 END, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = CASE WHEN F.IRSFixo <> 0 THEN F.IRSFixo ELSE NULL END,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND (F.CodIRS <> 0 OR F.IRSFixo <> 0) AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL

			--Dedução de SS
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
                Deduction = RTRIM(LTRIM(P.CodSegSocial)) + 'SS' + RTRIM(LTRIM(SS.SegSocial)), -- Mapeamento entre os descontos
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = NULL,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
                INNER JOIN SegSocial SS ON F.CodSegSocial = SS.SegSocial
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao

			WHERE S.Tipo <> 2 AND ISNULL(F.CodSegSocial,'') <> '' AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL

			--Dedução de CGA
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Deduction = RTRIM(LTRIM(P.CodDescCGA)), -- Mapeamento entre os descontos
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = NULL,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND ISNULL(F.CGA,'') <> '' AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL

			--Dedução de Sindicato
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
{(Is1010() ? $"Deduction = RTRIM(LTRIM(SD.Desconto)), -- Mapeamento entre os descontos" : "Deduction = RTRIM(LTRIM(P.CodSindicato)), -- Mapeamento entre os descontos")}
                PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = NULL,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				INNER JOIN Sindicatos SD ON SD.Sindicato = F.CodSindicato
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				CROSS JOIN ParametrosRHP P
			WHERE S.Tipo <> 2 AND ISNULL(F.CodSindicato,'') <> '' AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
{(Is1010() ? $@"--Dedução de ADSE
				SELECT 
					Company = '$$TARGETROSECOMPANY$$', 
					EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
					Deduction = RTRIM(LTRIM(A.Desconto)), -- Mapeamento entre os descontos
					PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
					PeriodEnd = NULL, 
					CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
					EmployeeValue = NULL,
					EmployeePercentage = NULL,
					EmployeeFormulaValue = NULL,
					EmployeeFormulaPercentage = NULL,
					Currency = 'EUR'
				FROM Funcionarios F
					INNER JOIN ADSE A ON A.ADSE = F.ADSE
					LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				WHERE S.Tipo <> 2 AND ISNULL(F.ADSE,'') <> '' AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
				UNION ALL" : string.Empty)}
			-- Dedução para a Apólice de Seguro
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Deduction = RTRIM(LTRIM(P.CodSeguro)), -- Mapeamento entre os descontos
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = NULL,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND F.CodSeguro IS NOT NULL AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL

			--Fundos de pensão associadas à ficha
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Deduction = RTRIM(LTRIM(FP.Desconto)), -- Mapeamento entre os descontos
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				CalculationKind = 0, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = NULL,
				EmployeePercentage = NULL,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				INNER JOIN FuncFundos FF ON FF.Funcionario = F.Codigo 
				INNER JOIN FundosPensao FP ON FP.Fundo = FF.Fundo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL

			--Descontos associadas aos movimentos da ficha
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Deduction = RTRIM(LTRIM(FD.Desconto)), -- Mapeamento entre os descontos
				
				PeriodStart = CASE WHEN $$YEAR$$ * 100 + $$MONTH$$ <= FD.AnoInicial * 100 + FD.PeriodoInicial THEN  CAST(FD.AnoInicial AS varchar) + '-' + cAST(FD.PeriodoInicial AS varchar) + '-01'  
				WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) < F.DataAdmissao THEN F.DataAdmissao
				ELSE '$$YEAR$$-$$MONTH$$-01' END,

				PeriodEnd = CASE WHEN ISNULL(FD.AnoFinal,0) <> 0 
							THEN 
								STR(FD.AnoFinal,4,0) + '-' + CASE WHEN ISNULL(FD.PeriodoFinal,0) <> 0 THEN FORMAT(FD.PeriodoFinal,'00') ELSE '12' END 
							ELSE NULL END, 
				CalculationKind = CASE WHEN D.Percentual = 1 THEN 2 ELSE 1 END, -- 0 - Herdado. 1 - Monetário. 2 - Percentagem. 3 - Formula Valor. 2 - Formula Percentagem.
				EmployeeValue = CASE WHEN D.Percentual = 0 THEN FD.Valor ELSE NULL END,
				EmployeePercentage = CASE WHEN D.Percentual = 1 THEN FD.Valor ELSE NULL END,
				EmployeeFormulaValue = NULL,
				EmployeeFormulaPercentage = NULL,
				Currency = 'EUR'
			FROM Funcionarios F
				INNER JOIN FuncDesc FD ON FD.Funcionario = F.Codigo 
				INNER JOIN Descontos D ON D.Desconto = FD.Desconto
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 
				AND (ISNULL(FD.AnoFinal,0) = 0 OR FD.AnoFinal > $$YEAR$$ 
						OR (FD.AnoFinal = $$YEAR$$ AND ISNULL(FD.PeriodoFinal,1) >= $$MONTH$$)) -- Tem de ser superior ou igual à data de início config. no utilitário 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			) ER
		ORDER BY EmployeeKey, Deduction
		";
        }

        /// <summary>
        /// Opens, per employee, the three benefit accounts for the configured year: vacation
        /// (target 0), Sub. Férias (1) and Sub. Natal (2). Rows are ordered by employee and account
        /// type.
        /// </summary>
        public string QueryContractsBenefitAccount
        {
            // Each branch needs the matching per-year info row (FuncInfFerias, FuncInfSFerias or
            // FuncInfNatal) for $$YEAR$$, so an employee without one gets no account of that kind.
            // The vacation type comes from the $$VACATIONSACCOUNTTYPE$$ token. The two subsidy
            // types are the payment form the employee points to; that lookup is a left join, so an
            // unknown form leaves the type NULL. PeriodStart follows the same
            // first-of-month-or-later-admission rule as the contract queries.
            get => @"SELECT * 
		FROM (
			SELECT 
				BenefitAccountTarget = 0, -- Ferias
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				BenefitAccountType = '$$VACATIONSACCOUNTTYPE$$', -- Férias
				Timing = 0, -- Não aplicável.
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				DebitFormulaKind = 0, -- Não aplicável
				DebitFormula = NULL
			FROM Funcionarios F
				INNER JOIN FuncInfFerias FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			SELECT 
				BenefitAccountTarget = 1, -- Sub. Ferias
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				BenefitAccountType = FP.FormaPagamento, -- Sub. Férias
				Timing = 2, -- Por omissão, sempre em conjunto com o processamento regular.
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				DebitFormulaKind = 1, -- Herdada
				DebitFormula = NULL
			FROM Funcionarios F
				INNER JOIN FuncInfSFerias FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSF
			WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			SELECT 
				BenefitAccountTarget = 2, -- Sub Natal
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				BenefitAccountType = FP.FormaPagamento, -- Sub. Natal
				Timing = 2, -- Por omissão, sempre em conjunto com o processamento regular.
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				DebitFormulaKind = 1, -- Herdada
				DebitFormula = NULL
			FROM Funcionarios F
				INNER JOIN FuncInfNatal FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSN
			WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		) BC
		ORDER BY BC.EmployeeKey, BenefitAccountType
		";
        }


        /// <summary>
        /// Produces opening balance entries (EntryType 5) for the same three accounts, at most one
        /// per employee and kind, sorted by employee and account type.
        /// </summary>
        public string QueryBenefitAccountEntries
        {
            // Vacation credit is the days carried from earlier years, and debit is the days
            // already taken. Notes picks one of three texts depending on which of the two is
            // nonzero. Subsidy debits sum DiasSubsPagar over the processed lines of the year
            // before the start month, treat no lines as 0 and round to 5 decimals. Employees
            // flagged as without the benefit are skipped. The outer WHERE drops any row whose
            // credit and debit are both zero, so a subsidy with nothing processed yet, or a
            // vacation with 0 and 0, creates no entry.
            get => @"SELECT BenefitAccountTarget, Company, EmployeeKey, Period, BenefitAccountType, Credit, Debit, EntryType, Notes
		FROM (
			SELECT 
				BenefitAccountTarget = 0, -- Ferias
				Company = '$$TARGETROSECOMPANY$$',
				EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Period = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				BenefitAccountType = 'CS001', -- Férias, 
				Credit = FF.DiasAnoAnterior, 
                Debit = FF.DiasJaGozados, 
                EntryType = 5,  -- Saldo Inicial.
                Notes = CASE
					WHEN FF.DiasAnoAnterior <> 0 AND FF.DiasJaGozados <> 0
						THEN 'Foram considerados '+ CAST(FF.DiasAnoAnterior AS VARCHAR) +' dias de anos anteriores  e '+ CAST(FF.DiasJaGozados AS VARCHAR) +' dias de férias já gozadas no momento da importação.' 
					WHEN FF.DiasAnoAnterior <> 0 
						THEN 'Foram considerados '+ CAST(FF.DiasAnoAnterior AS VARCHAR) +' dias de anos anteriores já gozadas no momento da importação.' 
					WHEN FF.DiasJaGozados <> 0 
						THEN 'Foram considerados '+ CAST(FF.DiasJaGozados AS VARCHAR) +' dias de férias já gozadas no momento da importação.'
					ELSE '' END
			FROM Funcionarios F
				INNER JOIN FuncInfFerias FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND FF.FuncSemFerias = 0
				AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			SELECT 
				BenefitAccountTarget = 1, -- Sub Ferias
				Company = '$$TARGETROSECOMPANY$$',
				EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Period = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				BenefitAccountType = FP.FormaPagamento, -- Sub. Férias, 
				Credit = 0,
                Debit = ROUND(ISNULL(NT.Dias,0), 5),
                EntryType = 5,  -- Saldo Inicial.
                Notes = 'Sub. de Férias já pago gerado no momento da importação.'
			FROM Funcionarios F
				INNER JOIN FuncInfSFerias FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSF
	            LEFT JOIN 
                    (
		                SELECT Funcionario, Dias = SUM(DiasSubsPagar)
		                FROM LinhasFuncInfSFerias
		                WHERE Ano = $$YEAR$$ AND Mes < $$MONTH$$ AND Processado = 1
		                GROUP BY Funcionario 
                    ) NT ON F.Codigo = NT.Funcionario
			WHERE S.Tipo <> 2 AND FF.FuncSemSFerias = 0
				AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			SELECT 
				BenefitAccountTarget = 2, -- Sub Natal
				Company = '$$TARGETROSECOMPANY$$',
				EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Period = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				BenefitAccountType = FP.FormaPagamento, -- Sub. Natal, 
				Credit = 0, 
                Debit = ROUND(ISNULL(NT.Dias,0), 5),
                EntryType = 5,  -- Saldo Inicial.
                Notes = 'Saldo de Sub. de Natal já pago gerado no momento da importação.'
			FROM Funcionarios F
				INNER JOIN FuncInfNatal FF ON FF.Funcionario = F.Codigo
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
				LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSN
	            LEFT JOIN 
                    (
		                SELECT Funcionario, Dias = SUM(DiasSubsPagar)
		                FROM LinhasFuncInfNatal 
		                WHERE Ano = $$YEAR$$ AND Mes < $$MONTH$$ AND Processado = 1
		                GROUP BY Funcionario 
                    ) NT ON F.Codigo = NT.Funcionario
			WHERE S.Tipo <> 2 AND FF.FuncSemNatal = 0
				AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		) BC
        WHERE Credit <> 0 OR Debit <> 0
		ORDER BY BC.EmployeeKey, BenefitAccountType
";
        }

        /// <summary>
        /// Returns each employee's contract renewal plan lines in plan order (IdLinha), with each
        /// line's start date chained from the previous line.
        /// </summary>
        public string QueryContractsPlan
        {
            get => $@"SELECT * FROM (SELECT 
		Company = '$$TARGETROSECOMPANY$$', 
        EmployeeKey = '$$PREFIXOFUNC$$' + EmployeeKey, 
		ContractType,
		ContractLineState,
		DataAdmissao,
		StartDate = ISNULL(DATEADD(DD, 1, LAG(COALESCE(EndDate, EstimatedEndDate), 1, null) OVER (PARTITION BY EmployeeKey ORDER BY Ordem)), ISNULL(StartDate, DataAdmissao)),
		Duration,
		EstimatedEndDate,
		EmployeeExpiryPriorNotice,
		CompanyExpiryPriorNotice,
		EndDate,
		Ordem
FROM (SELECT 
            EmployeeKey = F.Codigo, 
			ContractType = PR.TipoContrato, -- Mapeamento entre os tipos de contrato
			ContractLineState = CASE PR.Estado 
									WHEN 0 THEN 1 -- Agendado
									WHEN 1 THEN 2 -- Ativo
									WHEN 2 THEN 3 -- Executado
									ELSE 0
								END,
			DataAdmissao = F.DataAdmissao,
			StartDate = HC.DataIni, -- NOTA: Nas etapas agendadas calcular a data início e fim prevista 
{(Is1010() ? @"Duration = CASE TV.Tipo WHEN 1 THEN PR.Duracao ELSE NULL END,
				EstimatedEndDate = CASE WHEN TV.Tipo = 1 THEN HC.DataFim ELSE NULL END, -- Só faz sentio a data fim estimada uando é um tipo de contrato a termo certo" :
@"Duration = CASE PR.TipoContrato WHEN 2 THEN PR.Duracao ELSE NULL END,
				EstimatedEndDate = CASE WHEN PR.TipoContrato = 2 THEN HC.DataFim ELSE NULL END, -- Só faz sentido a data fim estimada quando é um tipo de contrato a termo certo")}
			EmployeeExpiryPriorNotice = PR.AvisoCadFunc,
			CompanyExpiryPriorNotice  = PR.AvisoCadEmp,
			EndDate = CASE WHEN PR.Estado = 2 THEN HC.DataFim ELSE NULL END, -- Quando já foi executado usa a data real que está no histórico do contrato
			Ordem = PR.IdLinha -- Campo para saber a sequência dos planos para calcular as datas início e fim previstas com base na duração
		FROM Funcionarios F
			INNER JOIN PlanoRenovacoesFunc PR ON PR.Funcionario = F.Codigo
			LEFT JOIN HistoricoContratoFunc HC ON HC.Funcionario = PR.Funcionario AND HC.NLinhaPlanoRenov = PR.IdLinha AND HC.TipoContrato = PR.TipoContrato AND HC.DataIni >= F.DataAdmissao
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao 
{(Is1010() ? "INNER JOIN TiposVinculo TV ON TV.TipoVinculo = PR.TipoContrato " : "")}
			WHERE S.Tipo <> 2
            AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
) AS T1
) AS T0
WHERE T0.StartDate IS NULL OR T0.StartDate >= T0.DataAdmissao
ORDER BY 
	EmployeeKey,  Ordem";
        }

        /// <summary>
        /// Lists each employee's recurring earnings from the start period in five branches: base
        /// salary, meal subsidy, meal in kind, diuturnidades and the employee's own earning lines.
        /// Rows are ordered by employee and earning code.
        /// </summary>
        public string QueryContractsEarning
        {
            // The first four branches appear only when their employee field is nonzero:
            // VencimentoMensal, SubsAlim1, SubsAlim2 or DiuturnidadeMensal. For the meal subsidy,
            // an employee CodAlimDiasProc wins; otherwise SubsAlim1 2 selects CodSubsAlim3 with a
            // fixed quantity of 1, and any other value selects CodSubsAlim2 with inherited
            // quantity. For FuncRem lines, a percentage earning turns Valor into a fraction, e.g.
            // 15 becomes quantity 0.15, with ValueKind 2. Its formula is FS101 for Percentagem,
            // which is checked first, or FS102 for PercentagemLiq. Unit-priced types 2, 4 and 6
            // use ValorUnitario, and a PeriodoInicial of 0 is read as month 1.
            get => @"SELECT * 
		FROM (
			--Remuneração de vencimento
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
                Earning = RTRIM(LTRIM(P.CodVencimento)), -- Mapeamento entre as Remunerações
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				QuantityKind = 0, QuantityValue = NULL, QuantityFormula = NULL, -- Tipo Valor
				ValueKind = 1, ValueMoney = F.VencimentoMensal, ValueFormula = NULL, -- Monetário
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND F.VencimentoMensal <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			--Remuneração de sub. alimentação
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Earning = CASE WHEN F.CodAlimDiasProc IS NOT NULL THEN RTRIM(LTRIM(F.CodAlimDiasProc))
							ELSE CASE F.SubsAlim1 
									WHEN 2 THEN RTRIM(LTRIM(P.CodSubsAlim3))
									ELSE RTRIM(LTRIM(P.CodSubsAlim2))
								END
						END, -- Mapeamento entre as Remunerações
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				QuantityKind = CASE F.SubsAlim1 
									WHEN 2 THEN 1 -- Em valor fixo
									ELSE 0 -- Quantidade herdada da remuneração
								END, 
				QuantityValue = CASE F.SubsAlim1 
									WHEN 2 THEN 1 -- Em valor fixo
									ELSE NULL -- Quantidade herdada da remuneração
								END, 
				QuantityFormula = NULL, 
				ValueKind = CASE WHEN F.ValorSubsAlim <> 0
									THEN 1 -- Em valor
									ELSE 0 -- Herdado
								END, 
				ValueMoney = CASE WHEN F.ValorSubsAlim <> 0
									THEN F.ValorSubsAlim -- Em valor
									ELSE NULL -- Herdado
								END, 
				ValueFormula = NULL, 
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND F.SubsAlim1 <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL 
			--Remuneração em espécie
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
				Earning = RTRIM(LTRIM(ISNULL(F.CodAlimEspecie, P.CodSubsAlim4))), -- Mapeamento entre as Remunerações
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				QuantityKind = 0, -- Quantidade herdada da remuneração
				QuantityValue = NULL, 
				QuantityFormula = NULL, 
				ValueKind = CASE WHEN F.ValorSubsEsp <> 0
									THEN 1 -- Em valor
									ELSE 0 -- Herdado
								END, 
				ValueMoney = CASE WHEN F.ValorSubsEsp <> 0
									THEN F.ValorSubsEsp -- Em valor
									ELSE NULL -- Herdado
								END, 
				ValueFormula = NULL, 
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND F.SubsAlim2 <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL	
			--Remuneração de diuturnidades
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
                Earning = RTRIM(LTRIM(P.CodDiuturnidade)), -- Mapeamento entre as Remunerações
				PeriodStart = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) <= F.DataAdmissao THEN F.DataAdmissao ELSE '$$YEAR$$-$$MONTH$$-01' END,
				PeriodEnd = NULL, 
				QuantityKind = 0, QuantityValue = NULL, QuantityFormula = NULL, -- Tipo Valor
				ValueKind = 1, ValueMoney = F.DiuturnidadeMensal, ValueFormula = NULL, -- Monetário
				Currency = 'EUR'
			FROM Funcionarios F
				CROSS JOIN ParametrosRHP P
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND F.DiuturnidadeMensal <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			UNION ALL
			--Remunerações associadas aos movimentos da ficha
			SELECT 
				Company = '$$TARGETROSECOMPANY$$', 
                EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
                Earning = RTRIM(LTRIM(FR.Remuneracao)), -- Mapeamento entre as Remunerações
				PeriodStart = CASE WHEN $$YEAR$$ * 100 + $$MONTH$$ <= FR.AnoInicial * 100 + FR.PeriodoInicial THEN  CAST(FR.AnoInicial AS varchar) + '-' + CAST(ISNULL(NULLIF(FR.PeriodoInicial, 0), 1) AS varchar) + '-01'  
				WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) < F.DataAdmissao THEN F.DataAdmissao
				ELSE '$$YEAR$$-$$MONTH$$-01' END,

				PeriodEnd = CASE WHEN ISNULL(FR.AnoFinal,0) <> 0 
							THEN 
								STR(FR.AnoFinal,4,0) + '-' + CASE WHEN ISNULL(FR.PeriodoFinal,0) <> 0 THEN FORMAT(FR.PeriodoFinal,'00') ELSE '12' END 
							ELSE NULL END, 
				QuantityKind = 1,
				
				QuantityValue = Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN FR.Valor/100 ELSE FR.Quantidade END ,  -- QUanto é %  FR.Quantidade / 100
QuantityFormula = NULL, -- Tipo Valor				
ValueKind = Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN 2 ELSE 1 END , 
				ValueMoney =  Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN NULL ELSE 
				
						CASE WHEN R.Tipo IN (2,4,6) THEN FR.ValorUnitario -- Remunerações com valor à unidade
							ELSE FR.Valor
						END
				END, 
				ValueFormula = Case WHEN R.Percentagem = 1 THEN 'FS101' 
									WHEN R.PercentagemLiq = 1 THEN 'FS102' 
									ELSE NULL END, -- Se for % fica a formu escolhida
				Currency = 'EUR'
			FROM Funcionarios F
				INNER JOIN FuncRem FR ON FR.Funcionario = F.Codigo 
				INNER JOIN Remuneracoes R ON R.Remuneracao = FR.Remuneracao
				LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
			WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
				AND (ISNULL(FR.AnoFinal,0) = 0 OR FR.AnoFinal > $$YEAR$$ 
						OR (FR.AnoFinal = $$YEAR$$ AND ISNULL(FR.PeriodoFinal,1) >= $$MONTH$$)) -- Tem de ser superior ou igual à data de início config. no utilitário 
			) ER
		ORDER BY EmployeeKey, Earning
		";
        }
        #endregion

        /// <summary>
        /// Returns the earning and subsidy codes kept in ParametrosRHP under short column names
        /// such as Vencimento or SubFerias, one row per ParametrosRHP row.
        /// </summary>
        public string QuerySettings
        {
            // Written as a regular string with \r\n and \t escapes rather than a verbatim literal.
            // It holds no tokens, so it can run as is. Both the unqualified and the R.-prefixed
            // columns come from the single table in FROM.
            get => "SELECT \r\n\tVencimento = CodVencimento,\r\n\tDiuturnidades = CodDiuturnidade,\r\n\tAbonoFalhas = CodAbonoFalhas,\r\n\tSubFerias = CodSubsFerias,\r\n\tSubNatal = CodSubsNatal,\r\n\tSubAlDiasProc = R.CodSubsAlim2,\r\n\tSubAlValorFixo = R.CodSubsAlim3,\r\n\tSubAlEspecie = R.CodSubsAlim4,\r\n\tSubTurno = R.CodSubsTurno,\r\n\tMesFeriasAno = R.CodPropFeriasAno,\r\n\tSubFeriasAno = R.CodPropSubsFeriasAno,\r\n\tPropSubNatal = R.CodPropSubsNatal,\r\n\tFeriasNaoGozadas = R.CodFeriasNGozadas\r\nFROM ParametrosRHP R";
        }

        /// <summary>
        /// Returns every schedule assignment of the selected employees with its start and end date,
        /// in employee and start-date order.
        /// </summary>
        public string QueryContractSchedules
        {
            // Schedules that ended before the employee's admission are skipped, and open ones with
            // a NULL DataFim are kept. Only the Situacoes read uses NOLOCK here.
            get => @"SELECT 
	Company = '$$TARGETROSECOMPANY$$', 
    EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
	StartDate = DataInicio,
	EndDate = DataFim,
	Schedule = Horario
FROM FuncHorarios hf
inner join Funcionarios f on f.Codigo = hf.Funcionario
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$')
AND (DataFim IS NULL OR DataFim >= f.DataAdmissao)
ORDER BY F.Codigo, DataInicio";
        }

        /// <summary>
        /// Returns one education row per employee with a non-NULL Habilitacao, trimming the
        /// education and level codes.
        /// </summary>
        public string QueryEmployeeEducations
        {
            // The qualification level is left-joined, so an unknown Qualificacao leaves
            // EducationLevel NULL. Country falls back to $$COUNTRYKEY$$ when Pais is NULL or
            // empty, as in QueryEmployees.
            get => @"SELECT 
	EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
	Education = RTRIM(LTRIM(f.Habilitacao)),
	EducationLevel = RTRIM(LTRIM(NQ.CodigoRU)),
	ObtainedDate = f.DataHabilitacao,
	Country = ISNULL(NULLIF(F.Pais,''), '$$COUNTRYKEY$$')
FROM Funcionarios f WITH (NOLOCK)
LEFT JOIN NiveisQualificacao NQ WITH (NOLOCK) ON f.Qualificacao = NQ.NivelQualificacao
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE f.Habilitacao is not null AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$')";
        }
        #endregion

        // Cumulative Data Calc Processing Queries 

        public string QueryFilterEarningNatures
        {
            // Lists the earning movement codes found in the cumulative deductions. It uses the
            // same three IRS, Social Security and CGA branches and the same grouping as
            // QueryContractsCumulated, but keeps only EarningNature. The inner EmployeeKey has no
            // prefix token, and Year is the same literal in every row, so both only shape the
            // grouping. One row comes out per employee, deduction and earning, and the outer
            // select has no DISTINCT, so the same code repeats across employees.
            get => @"SELECT EarningNature FROM (SELECT
	EmployeeKey, 
	[Year],
	Deduction,
	EarningNature
FROM (
	SELECT 
		EmployeeKey = '' + Codigo, 
		[Year] = 2023, -- *** Ano da data de início de arranque config. no utilitário
		Codigo = F.Codigo,
		Deduction = M.CodMov,
		EarningNature = MR.CodMov
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$') AND
		M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorIrsAli <> 0
		AND M.CodMov = P.CodIRS
	GROUP BY F.Codigo, M.CodMov, MR.CodMov
	UNION ALL
	SELECT 
		EmployeeKey = '' + Codigo, 
		[Year] = 2023, -- *** Ano da data de início de arranque config. no utilitário
		Codigo = F.Codigo,
		Deduction = CASE WHEN M.CodMov = P.CodSegSocial THEN RTRIM(LTRIM(P.CodSegSocial)) + 'SS' + RTRIM(LTRIM(SS.SegSocial)) ELSE M.CodMov END,
		EarningNature = MR.CodMov
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		INNER JOIN SegSocial SS ON M.SegSocial = SS.SegSocial
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		AND M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorSujeitoSegSocial <> 0
		AND M.CodMov = P.CodSegSocial
	GROUP BY F.Codigo, CASE WHEN M.CodMov = P.CodSegSocial THEN RTRIM(LTRIM(P.CodSegSocial)) + 'SS' + RTRIM(LTRIM(SS.SegSocial)) ELSE M.CodMov END, MR.CodMov
	UNION ALL
	SELECT 
		EmployeeKey = '' + Codigo, 
		[Year] = 2023, -- *** Ano da data de início de arranque config. no utilitário
		Codigo = F.Codigo,
		Deduction = M.CodMov,
		EarningNature = MR.CodMov
	FROM Funcionarios F
		INNER JOIN MovimentosFuncionarios M ON M.Funcionario = F.Codigo AND M.TipoTabela = 3
		INNER JOIN MovimentosFuncionarios MR ON MR.Funcionario = F.Codigo AND MR.TipoTabela <> 3 AND MR.NumProc = M.NumProc
		INNER JOIN Situacoes S ON F.Situacao = S.Situacao
		CROSS JOIN ParametrosRHP P
	WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		AND M.Ano = $$YEAR$$ AND M.MesFiscal < $$MONTH$$ -- *** Anterior ao período do arranque config. no utilitário
		AND MR.ValorSujeitoCGA <> 0
		AND M.CodMov = P.CodDescCGA
	GROUP BY F.Codigo, M.CodMov, MR.CodMov
	) AC
GROUP BY EmployeeKey, 
	[Year], 
	Deduction,
	EarningNature) T1";
        }

        /// <summary>
        /// Collects the earning codes produced by QueryContractsEarning, QueryExtraEarnings and
        /// QueryExtraHours as a single Earning column.
        /// </summary>
        public string QueryFilterEarnings
        {
            // The first five branches repeat the conditions of QueryContractsEarning. The
            // extra-earning and overtime branches keep only records dated in or after the start
            // month. Those two test the leaving date against the first day of that month rather
            // than $$DATAINICIO$$. UNION ALL keeps duplicates, so one code can appear many times.
            get => @"SELECT Earning 
	FROM (
		--Remuneração de vencimento
		SELECT 
            Earning = RTRIM(LTRIM(P.CodVencimento)) -- Mapeamento entre as Remunerações
		FROM Funcionarios F
			CROSS JOIN ParametrosRHP P
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		WHERE S.Tipo <> 2 AND F.VencimentoMensal <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		UNION ALL
		--Remuneração de sub. alimentação
		SELECT 
			Earning = CASE WHEN F.CodAlimDiasProc IS NOT NULL THEN RTRIM(LTRIM(F.CodAlimDiasProc))
						ELSE CASE F.SubsAlim1 
								WHEN 2 THEN RTRIM(LTRIM(P.CodSubsAlim3))
								ELSE RTRIM(LTRIM(P.CodSubsAlim2))
							END
					END -- Mapeamento entre as Remunerações
		FROM Funcionarios F
			CROSS JOIN ParametrosRHP P
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		WHERE S.Tipo <> 2 AND F.SubsAlim1 <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		UNION ALL 
		--Remuneração em espécie
		SELECT 
			Earning = RTRIM(LTRIM(ISNULL(F.CodAlimEspecie, P.CodSubsAlim4))) -- Mapeamento entre as Remunerações
		FROM Funcionarios F
			CROSS JOIN ParametrosRHP P
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		WHERE S.Tipo <> 2 AND F.SubsAlim2 <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		UNION ALL	--Remuneração de diuturnidades
		SELECT 
            Earning = RTRIM(LTRIM(P.CodDiuturnidade)) -- Mapeamento entre as Remunerações
		FROM Funcionarios F
			CROSS JOIN ParametrosRHP P
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		WHERE S.Tipo <> 2 AND F.DiuturnidadeMensal <> 0 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
		UNION ALL
		--Remunerações associadas aos movimentos da ficha
		SELECT 
            Earning = RTRIM(LTRIM(FR.Remuneracao)) -- Mapeamento entre as Remunerações
		FROM Funcionarios F
			INNER JOIN FuncRem FR ON FR.Funcionario = F.Codigo 
			INNER JOIN Remuneracoes R ON R.Remuneracao = FR.Remuneracao
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
			AND (ISNULL(FR.AnoFinal,0) = 0 OR FR.AnoFinal > $$YEAR$$ 
					OR (FR.AnoFinal = $$YEAR$$ AND ISNULL(FR.PeriodoFinal,1) >= $$MONTH$$)) -- Tem de ser superior ou igual à data de início config. no utilitário 
		UNION ALL
		-- Remunerações extra
		SELECT
			Earning = RTRIM(LTRIM(a.Remuneracao))
		FROM AltMesRemuneracoes a
			INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = a.Funcionario
			INNER JOIN Situacoes S ON F.Situacao = S.Situacao
			where S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
			AND DATEFROMPARTS(Ano, Mes, 1) >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
		UNION ALL
		-- Horas Extra
		SELECT
			Earning = RTRIM(LTRIM(he.HoraExtra))
		FROM CadastroHExtras he
			INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = he.Funcionario
			INNER JOIN Situacoes S ON F.Situacao = S.Situacao
			where S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
			AND he.Data >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
		) ER";
        }

        // Attendance module Import 

        public string QueryAbsences
        {
            // The first part groups CadastroFaltas by employee, type and day. For day-based types
            // (Horas 0), a daily total strictly between 0 and 1, other than 0.5, becomes one day
            // at that percentage: 0.25 gives Duration 1 and Percentage 25. Exactly 0.5 is a half
            // day with unit 3, and hour-based types use unit 1. Parameter-defined absence codes
            // and Origem 11 are excluded. The second part loads FuncComplementosBaixa absences of
            // TipoAusencia 2 and clamps the start to the first of the month. For version 101,
            // duration and percentage are the stored values; otherwise duration is the inclusive
            // day count from DataInicial (days 1 to 5 give 5) at 100 percent.
            get => $@"SELECT
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + cf.Funcionario, 
	AbsenceType = tf.Falta,
	StartDate = cf.[Data],
	EndDate = cf.[Data],
	Duration =	CASE WHEN tf.Horas = 0 AND SUM(Tempo) <> 0.5 AND SUM(Tempo) > 0 AND SUM(Tempo) < 1 THEN 1 
				ELSE SUM(Tempo) END,
	[Percentage] = CASE WHEN tf.Horas = 0 AND SUM(Tempo) <> 0.5 AND SUM(Tempo) > 0 AND SUM(Tempo) < 1 THEN SUM(Tempo) * 100 
				ELSE ISNULL(NULLIF(tf.ValorPercentagem, 0), 100) END,
	Unit = CASE WHEN tf.Horas = 1 THEN 1 
				WHEN SUM(Tempo) = 0.5 THEN 3
			ELSE 2 END,
	Remarks = MAX(Observacoes)
FROM CadastroFaltas cf WITH (NOLOCK) 
INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = cf.Funcionario
INNER JOIN Situacoes S ON F.Situacao = S.Situacao
INNER JOIN Faltas tf on tf.Falta = cf.Falta
CROSS JOIN ParametrosRHP P WITH (NOLOCK) 
WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
AND cf.Falta <> p.CodFaltaFicticia
AND cf.Falta <> p.CodFaltaAlim
AND cf.Falta <> p.CodFaltaTurno
AND cf.Falta <> p.CodFaltaGozoFerias
AND Origem <> 11
AND cf.Data >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
AND cf.Data >= F.DataAdmissao
AND cf.Data <= ISNULL(F.DataDemissao, cf.Data)
GROUP BY
	cf.Funcionario, tf.Falta, cf.[Data], tf.ValorPercentagem, tf.Horas
Having SUM(Tempo) > 0

union all

SELECT 
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + a.Funcionario, 
	AbsenceType = COALESCE(ta.Falta, tf.Falta),
	StartDate = CASE WHEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) > a.DataInicial
                   THEN CAST('$$YEAR$$-$$MONTH$$-01' AS datetime) else a.DataInicial end,
	EndDate = a.DataFinal,
{(Is1010() ? @"Duration = a.NumDiasAusencia, 
				[Percentage] = a.PercentagemDiaria," : @"Duration = DATEDIFF(DAY, a.DataInicial, a.DataFinal) + 1, 
			[Percentage] = 100,")}
	Unit= 2, -- dias
	Remarks = null
FROM FuncComplementosBaixa a WITH (NOLOCK) 
INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = a.Funcionario
INNER JOIN Situacoes S ON F.Situacao = S.Situacao
INNER JOIN TiposAusencia ta  WITH (NOLOCK) on ta.Ausencia = a.Ausencia
INNER JOIN TiposAusenciaFaltas tf  WITH (NOLOCK) on tf.Ausencia = ta.Ausencia
WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
AND TipoAusencia = 2
AND a.DataFinal >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
AND a.DataInicial >= F.DataAdmissao
AND a.DataFinal <= ISNULL(F.DataDemissao, a.DataFinal)
ORDER BY EmployeeKey, StartDate";
        }

        /// <summary>
        /// Returns one absence row per employee and vacation day from the start month on, typed
        /// with the parameter vacation absence code. The scalar subquery for that code expects
        /// ParametrosRHP to hold exactly one row.
        /// </summary>
        public string QueryVacations
        {
            // Version 101 reads RHP_Ferias, skips rows with Acerto set and sums Duracao per day.
            // Other versions read Ferias and take 1 for marking types 1 and 3 and 0.5 otherwise;
            // GROUP BY allows this because TipoMarcacao is a grouping column. Since TipoMarcacao
            // is grouped, two markings of different types on one day give two rows. Marking type 2
            // reports unit 3 and every other type reports unit 2. Only days between admission and
            // the leaving date are kept, and rows with EstadoGozo 1 are excluded.
            get => $@"SELECT	
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo, 
	AbsenceType = (select CodFaltaGozoFerias from ParametrosRHP),
	StartDate = feria.DataFeria,
	EndDate = feria.DataFeria,
{(Is1010() ? $"Duration = SUM(feria.Duracao)," : $"Duration = CASE WHEN  feria.TipoMarcacao IN (1, 3) THEN 1 ELSE 0.5 END,")}	
	[Percentage] = 100,
	Unit = CASE WHEN feria.TipoMarcacao = 1 THEN 2 -- Days				
				WHEN feria.TipoMarcacao = 2 THEN 3 -- HalfDays
				WHEN feria.TipoMarcacao = 3 THEN 2 -- Days
			ELSE 2 END,
	Remarks = null
{(Is1010() ? "FROM RHP_Ferias feria" : "FROM Ferias feria")}
INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = feria.Funcionario
INNER JOIN Situacoes S ON F.Situacao = S.Situacao
where S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
AND feria.DataFeria >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
AND feria.DataFeria >= F.DataAdmissao 
AND feria.DataFeria <= ISNULL(F.DataDemissao, feria.DataFeria)
AND feria.EstadoGozo <> 1
{(Is1010() ? "AND feria.Acerto = 0" : "")}
GROUP BY
	F.Codigo, feria.DataFeria, feria.TipoMarcacao
Having SUM(CASE WHEN  feria.TipoMarcacao IN (1, 3) THEN 1 ELSE 0.5 END) > 0
ORDER BY F.Codigo, feria.DataFeria";
        }
        #region Extra Hours and Extra Earnings

        /// <summary>
        /// Returns monthly extra earnings from AltMesRemuneracoes for the start month on, with both
        /// Period and ReferenceDate set to the first day of each record's year and month.
        /// </summary>
        public string QueryExtraEarnings
        {
            // TipoVencimento 1 to 3 map to timing 2, 4 and 5 map to timing 3, and anything else to
            // 0. Notes carry Observacoes only for version 101 and are empty otherwise. Value rules
            // match the FuncRem branch of QueryContractsEarning: a percentage earning yields
            // Valor/100 as quantity with formula FS101 or FS102 and no value, and unit-priced
            // types 2, 4 and 6 use ValorUnitario. A record's first-of-month is compared with
            // admission, so a record for the admission month is excluded when admission falls
            // after the 1st.
            get => $@"SELECT
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo,
	Earning = a.Remuneracao,
	[Period] = DATEFROMPARTS(Ano, Mes, 1),
	Timing = CASE 
				WHEN TipoVencimento = 1 THEN 2
				WHEN TipoVencimento = 2 THEN 2
				WHEN TipoVencimento = 3 THEN 2
				WHEN TipoVencimento = 4 THEN 3
				WHEN TipoVencimento = 5 THEN 3
				ELSE 0
			END,
	ReferenceDate = DATEFROMPARTS(Ano, Mes, 1),	
	Currency = a.Moeda, 
{(Is1010() ? "Notes = a.Observacoes" : "Notes = ''")},
	Quantity = Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN a.Valor/100 ELSE a.Quantidade END ,  -- QUanto é %  a.Quantidade / 100
	ValueKind = Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN 2 ELSE 1 END , 
	[Value] =  Case WHEN (R.Percentagem = 1 OR R.PercentagemLiq = 1) THEN NULL ELSE		
			CASE WHEN R.Tipo IN (2,4,6) THEN a.ValorUnitario -- Remunerações com valor à unidade
				ELSE a.Valor
			END
	END, 
	ValueFormula = Case WHEN R.Percentagem = 1 THEN 'FS101' 
						WHEN R.PercentagemLiq = 1 THEN 'FS102' 
						ELSE NULL END -- Se for % fica a formu escolhida
From AltMesRemuneracoes a
INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = a.Funcionario
INNER JOIN Remuneracoes R ON R.Remuneracao = a.Remuneracao
INNER JOIN Situacoes S ON F.Situacao = S.Situacao
where S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
AND DATEFROMPARTS(Ano, Mes, 1) >= CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
AND DATEFROMPARTS(Ano, Mes, 1) >= F.DataAdmissao
AND DATEFROMPARTS(Ano, Mes, 1) <= ISNULL(F.DataDemissao, DATEFROMPARTS(Ano, Mes, 1))
ORDER BY F.Codigo";
        }

        /// <summary>
        /// Returns one row per overtime record from the start month on, dated between admission and
        /// the leaving date.
        /// </summary>
        public string QueryExtraHours
        {
            // Period is the first day of the record's month, while ReferenceDate keeps the exact
            // day. Timing is the literal 2, and quantity is the recorded Tempo. He.Valor is sent
            // as Value for both kinds, percentage overtime included. The join to HorasExtras is
            // inner, so a record whose overtime code has no row there is dropped.
            get => @"SELECT
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo,
	Earning = RTRIM(LTRIM(che.HoraExtra)),
	[Period] = DATEFROMPARTS(YEAR(che.Data), MONTH(che.Data), 1),
	Timing = 2,
	ReferenceDate = che.Data,
	Notes = che.Observacoes,
	Quantity = che.Tempo,
	ValueKind = CASE WHEN he.Percentagem = 1 THEN 2 -- para horas exra em percentagem, o Value deve vir da herança (Earning)
			ELSE 1 END,
	[Value] = he.Valor,
	ValueFormula = null
FROM CadastroHExtras che
	INNER JOIN HorasExtras he ON che.HoraExtra = he.HorasExtra
	INNER JOIN Funcionarios F WITH (NOLOCK) ON F.Codigo = che.Funcionario
	INNER JOIN Situacoes S ON F.Situacao = S.Situacao
	where S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >=  CAST('$$YEAR$$-$$MONTH$$-01' AS datetime))
	AND che.Data >=  CAST('$$YEAR$$-$$MONTH$$-01' AS datetime)
	AND che.Data >= F.DataAdmissao
	AND che.Data <= ISNULL(F.DataDemissao, che.Data)";
        }
        #endregion

        #region Fichas Nacionais

        /// <summary>
        /// Returns each employee's course attendances assigned on or after both the admission date
        /// and the $$TRAININGSTARTPERIOD$$ token, with default codes where the source is empty.
        /// </summary>
        public string QueryVocationalTrainings
        {
            // Start and end are both the assignment date. Duration is the employee's own duration,
            // or the course's total hours when that is 0 or NULL, rounded to 2 decimals. An empty
            // or zero schedule or initiative becomes '01', and an empty or zero training type
            // becomes '99'. An empty level or entity type also becomes '99', and entity type '00'
            // becomes '09'. Courses that issue no certificate get '08', as do reference periods
            // other than '01', '02' and '03'. Courses without a TiposCurso row are dropped by the
            // inner join, while the training entity is left-joined and may be NULL.
            get => @"SELECT
	Company = '$$TARGETROSECOMPANY$$',
    EmployeeKey = '$$PREFIXOFUNC$$' + F.Codigo,

	StartDate					= fc.DataAtribuicao,
	EndDate						= fc.DataAtribuicao,

	Duration					= CASE	WHEN ISNULL(FC.Duracao,0) = 0 THEN ROUND(ISNULL(C.TotalHoras,0),2)
													ELSE ROUND(ISNULL(FC.Duracao,0),2) END,

	TrainingSchedule			= CASE	WHEN LEN(ISNULL(FC.Horario, '')) = 0 THEN '01'
										WHEN FC.Horario = 0 THEN '01' 
										ELSE FC.Horario END,
	Designation					= c.Descricao,

	TrainingArea				= fc.Curso,
	TrainingType				= CASE	WHEN LEN(ISNULL(TC.Modalidade, '')) = 0 THEN '99'
										WHEN TC.Modalidade = 0 THEN '99' 
										ELSE  TC.Modalidade END, -- modalidade formação

	TrainingInitiative			= CASE	WHEN LEN(ISNULL(FC.Iniciativa, '')) = 0 THEN '01'   -- iniciativa da formação
										WHEN FC.Iniciativa = 0 THEN '01' 
										ELSE FC.Iniciativa END,
	TrainingQualificationLevel	= CASE	WHEN LEN(ISNULL(C.NivelUE, '')) = 0 THEN '99'  
										ELSE C.NivelUE END,


	
	TrainingEntityType			= CASE	WHEN LEN(ISNULL(EF.TipoEntidade, '')) = 0 THEN '99' -- tipo de entidade formadora
										WHEN EF.TipoEntidade = '00' THEN '09'
										ELSE EF.TipoEntidade END,
	TrainingEntity				= EF.EntidadeFormadora,          

	CertificationType			= CASE c.EmiteCertificado 
										WHEN 1 THEN 
											CASE WHEN LEN(ISNULL(C.TipoCertificado, '')) = 0 THEN '99' 
												 WHEN C.TipoCertificado = 0 THEN '99'
												 ELSE C.TipoCertificado END						
										ELSE '08' END,
	TrainingReferencePeriod		= CASE fc.PeriodoRefFormacao  -- periodo de referencia da formação
										WHEN '01' THEN '01'
										WHEN '02' THEN '02'
										WHEN '03' THEN '03'
										ELSE '08' END,

	Evaluation					= fc.ValorNota
FROM
	FuncCursos fc (NOLOCK) 
	INNER JOIN Cursos c (NOLOCK) ON c.Curso = fc.Curso	
	LEFT JOIN EntidadesFormadoras (NOLOCK) EF ON ef.EntidadeFormadora = c.EntidadeFormadora
	INNER JOIN Funcionarios F (NOLOCK) ON F.Codigo = fc.Funcionario
	INNER JOIN TiposCurso TC (NOLOCK) ON TC.TipoCurso = C.TipoCurso
	LEFT JOIN Situacoes S (NOLOCK) ON F.Situacao = S.Situacao
WHERE 
	S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
	AND fc.DataAtribuicao >= f.DataAdmissao AND fc.DataAtribuicao >= '$$TRAININGSTARTPERIOD$$'";
        }

        /// <summary>
        /// Returns each employee's allocation combinations across cost center, functional plan and
        /// analytic account for the configured year and month, with the combined share as a
        /// percentage, ordered by employee code.
        /// </summary>
        public string QueryDimensionSets
        {
            // Each derived table reads one allocation kind for $$YEAR$$ and month MesCBL and turns
            // Perc into a fraction; analytic lines keep only Debito 1. The three $$FILTER...$$
            // tokens follow AND inside the join conditions, so each must be replaced by a valid
            // SQL predicate. An employee gets one row per combination of its lines, and a missing
            // kind counts as 1: 50% cost center, no plan and 40% analytic give 0.5 × 1 × 0.4 × 100
            // = 20. Rows coming only from a derived table have no employee, so S.Tipo is NULL and
            // the WHERE removes them.
            get => @"SELECT 
	'$$PREFIXOFUNC$$' + f.Codigo AS EmployeeKey,
	CodigoCentroCusto, CentroCusto,
	CodigoPlanoFuncional, PlanoFuncional,
	CodigoAnalitica, Analitica,
	(ISNULL(PercCentroCusto, 1) * ISNULL(PercPlanoFuncional, 1) * ISNULL(PercAnalitica, 1)) * 100 AS Percentagem
FROM Funcionarios f (NOLOCK)
LEFT JOIN Situacoes S (NOLOCK) ON f.Situacao = S.Situacao
FULL JOIN 
(
	SELECT f.Codigo, t1.Perc / 100 AS PercCentroCusto, t2.Centro AS CodigoCentroCusto, t2.Descricao CentroCusto
	FROM Funcionarios f LEFT JOIN FuncCCusto t1 ON f.Codigo = t1.Funcionario INNER JOIN PlanoCentros t2 on t1.CCusto = t2.Centro AND t1.Ano = t2.Ano
	WHERE t1.Ano = $$YEAR$$ AND MesCBL = $$MONTH$$ 
) AS CentroCusto ON f.Codigo = CentroCusto.Codigo AND $$FILTERCENTROCUSTO$$
	
FULL JOIN (
	SELECT f.Codigo, t1.Perc / 100 AS PercPlanoFuncional, t2.Funcao AS CodigoPlanoFuncional, t2.Descricao AS PlanoFuncional
	FROM Funcionarios f LEFT JOIN FuncPlanoFuncional t1 ON f.Codigo = t1.Funcionario INNER JOIN PlanoFuncional t2 on t1.Funcao = t2.Funcao AND t1.Ano = t2.Ano
	WHERE t1.Ano = $$YEAR$$ AND MesCBL = $$MONTH$$  
) AS PlanoFuncional ON f.Codigo = PlanoFuncional.Codigo AND $$FILTERPLANOFUNCIONAL$$
	
FULL JOIN (
	SELECT f.Codigo, t1.Perc / 100 AS PercAnalitica, t2.Conta AS CodigoAnalitica, t2.Descricao AS Analitica
	FROM Funcionarios f LEFT JOIN FuncAnalitica t1 ON f.Codigo = t1.Funcionario inner join PlanoContas t2 on t1.Analitica = t2.Conta AND t1.Ano = t2.Ano
	WHERE t1.Ano = $$YEAR$$ AND MesCBL = $$MONTH$$  AND Debito = 1 
) AS Analitica ON f.Codigo = Analitica.Codigo AND $$FILTERANALITICA$$

WHERE 
	S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$')
ORDER BY
	f.Codigo";

        }
        #endregion

    }
}

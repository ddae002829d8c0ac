-- SolreraER database: metadata, sign-in stand-in, upload tables and seed rows. Applied by DatabaseFactory.Create(); idempotent.
BEGIN;

CREATE TABLE IF NOT EXISTS SDATATABLE (TableName TEXT PRIMARY KEY, TableType TEXT NOT NULL DEFAULT '01', StoreTable TEXT NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS SDATATABLEFIELD (TableName TEXT, FieldName TEXT, FieldOrder INTEGER NOT NULL, FormatRef TEXT NOT NULL DEFAULT '', Length INTEGER NOT NULL,
    IsPrimaryKey TEXT NOT NULL DEFAULT '0', AllowNull TEXT NOT NULL DEFAULT '1', IsRequired TEXT NOT NULL DEFAULT '0', IsIdentity TEXT NOT NULL DEFAULT '0',
    TableRef TEXT NOT NULL DEFAULT '', ValueField TEXT NOT NULL DEFAULT '', FixedValue TEXT NOT NULL DEFAULT '', PRIMARY KEY (TableName, FieldName));
CREATE TABLE IF NOT EXISTS SDATASOURCE (DataSourceName TEXT PRIMARY KEY, TableName TEXT NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS PCMEPMDLIST (TableName TEXT PRIMARY KEY, ModuleType TEXT);
CREATE TABLE IF NOT EXISTS PCMEPGENPARAM (Module TEXT, Parameter TEXT, Value1 TEXT, PRIMARY KEY (Module, Parameter));
CREATE TABLE IF NOT EXISTS PCMEPDOCTYPE (Module TEXT, DocType TEXT, TableName TEXT, LastNumber INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (Module, DocType));
CREATE TABLE IF NOT EXISTS SMESSAGE (MessageID TEXT, LangID TEXT, MessageText TEXT, PRIMARY KEY (MessageID, LangID));
-- stand-in for sign-in: one row per signed-in user
CREATE TABLE IF NOT EXISTS SUSERSESSION (Token TEXT PRIMARY KEY, UserName TEXT NOT NULL, LangId TEXT NOT NULL DEFAULT 'EN');
CREATE TABLE IF NOT EXISTS SAUTHOBJECT (AuthObject TEXT, UserName TEXT, EmployeeID TEXT, PRIMARY KEY (AuthObject, UserName, EmployeeID));

CREATE TABLE IF NOT EXISTS PTRACCCONTROL (CompanyID TEXT, FiscalYear TEXT, FiscalPeriod TEXT, Status TEXT, PRIMARY KEY (CompanyID, FiscalYear, FiscalPeriod));
CREATE TABLE IF NOT EXISTS PTRFIGLACCOUNT (GlAccount TEXT PRIMARY KEY, GlAccountName TEXT);
CREATE TABLE IF NOT EXISTS PTRFICOMPACCBALANCE (CompanyID TEXT, GlAccount TEXT, CostCenter TEXT, FiscalYear TEXT, FiscalPeriod TEXT, StartDate TEXT, EndDate TEXT, Amount TEXT,
    PRIMARY KEY (CompanyID, GlAccount, CostCenter, FiscalYear, FiscalPeriod));
CREATE TABLE IF NOT EXISTS PTRFIJOURNALHDR (DocNo TEXT PRIMARY KEY, DocType TEXT, CompanyID TEXT, FiscalYear TEXT, FiscalPeriod TEXT, FiscalPeriodYear TEXT, PostingDate TEXT, DocStatus TEXT);
CREATE TABLE IF NOT EXISTS PTRFIJOURNALITEM (DocNo TEXT, ItemNo TEXT, CompanyID TEXT, FiscalYear TEXT, FiscalPeriod TEXT, GlAccount TEXT,
    AmountDebet TEXT, AmountCredit TEXT, AmountDebetCompCurr TEXT, AmountCreditCompCurr TEXT, PRIMARY KEY (DocNo, ItemNo));
CREATE TABLE IF NOT EXISTS PHRPYTR0301CUM (EmployeeID TEXT, PayPeriodYear TEXT, PayPeriodMonth TEXT, RunPeriodYear TEXT, RunPeriodMonth TEXT, SplitIndicator TEXT, Number TEXT,
    WageType TEXT, Rate TEXT, Amount TEXT, Currency TEXT, Flag TEXT, CreateBy TEXT, CreateDate TEXT, ChangeBy TEXT, ChangeDate TEXT,
    PRIMARY KEY (EmployeeID, PayPeriodYear, PayPeriodMonth, RunPeriodYear, RunPeriodMonth, SplitIndicator, Number, WageType));

INSERT OR IGNORE INTO SDATATABLE (TableName, TableType) VALUES ('PTRFIGLACCOUNT', '01');

INSERT OR IGNORE INTO SDATATABLEFIELD (TableName, FieldName, FieldOrder, FormatRef, Length, IsPrimaryKey, AllowNull, IsRequired, TableRef, ValueField, FixedValue) VALUES
    ('PTRFIGLACCOUNT', 'GlAccount', 1, '', 20, '1', '0', '1', '', '1', ''),
    ('PTRFIGLACCOUNT', 'GlAccountName', 2, '', 100, '0', '1', '0', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'CompanyID', 1, '', 10, '1', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'GlAccount', 2, '', 20, '1', '0', '1', 'PTRFIGLACCOUNT', '', ''),
    ('PTRFICOMPACCBALANCE', 'CostCenter', 3, '', 20, '1', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'FiscalYear', 4, '', 4, '1', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'FiscalPeriod', 5, '', 2, '1', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'StartDate', 6, 'date', 8, '0', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'EndDate', 7, 'date', 8, '0', '0', '1', '', '', ''),
    ('PTRFICOMPACCBALANCE', 'Amount', 8, 'amount', 20, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'DocNo', 1, '', 20, '1', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'DocType', 2, '', 10, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'CompanyID', 3, '', 10, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'FiscalYear', 4, '', 4, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'FiscalPeriod', 5, '', 2, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'FiscalPeriodYear', 6, '', 7, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'PostingDate', 7, 'date', 8, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALHDR', 'DocStatus', 8, '', 1, '0', '0', '1', '', '', '0=Draft;9=Post'),
    ('PTRFIJOURNALITEM', 'DocNo', 1, '', 20, '1', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'ItemNo', 2, '', 5, '1', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'CompanyID', 3, '', 10, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'FiscalYear', 4, '', 4, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'FiscalPeriod', 5, '', 2, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'GlAccount', 6, '', 20, '0', '0', '1', 'PTRFIGLACCOUNT', '', ''),
    ('PTRFIJOURNALITEM', 'AmountDebet', 7, 'amount', 20, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'AmountCredit', 8, 'amount', 20, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'AmountDebetCompCurr', 9, 'amount', 20, '0', '0', '1', '', '', ''),
    ('PTRFIJOURNALITEM', 'AmountCreditCompCurr', 10, 'amount', 20, '0', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'EmployeeID', 1, '', 20, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'PayPeriodYear', 2, '', 4, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'PayPeriodMonth', 3, '', 2, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'RunPeriodYear', 4, '', 4, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'RunPeriodMonth', 5, '', 2, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'SplitIndicator', 6, '', 1, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'Number', 7, '', 3, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'WageType', 8, '', 10, '1', '0', '1', '', '', ''),
    ('PHRPYTR0301CUM', 'Rate', 9, 'amountencrypt', 100, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'Amount', 10, 'amountencrypt', 100, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'Currency', 11, '', 3, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'Flag', 12, '', 1, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'CreateBy', 13, '', 50, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'CreateDate', 14, '', 14, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'ChangeBy', 15, '', 50, '0', '1', '0', '', '', ''),
    ('PHRPYTR0301CUM', 'ChangeDate', 16, '', 14, '0', '1', '0', '', '', ''),
    ('INITPAYCUM', 'EmployeeID', 1, '', 20, '1', '0', '1', '', '', ''),
    ('INITPAYCUM', 'LastPeriod', 2, '', 6, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'TotReg', 3, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'TotIrreg', 4, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'RegNonTax', 5, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'PreTaxDed', 6, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'IrregNonTax', 7, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'FuncCostReg', 8, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'FuncCostIrreg', 9, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'TaxReg', 10, 'amount', 20, '0', '0', '1', '', '', ''),
    ('INITPAYCUM', 'TaxIrreg', 11, 'amount', 20, '0', '0', '1', '', '', '');

INSERT OR IGNORE INTO PCMEPMDLIST (TableName, ModuleType) VALUES ('PHRPYTR0301CUM', 'PY');

INSERT OR IGNORE INTO PCMEPGENPARAM (Module, Parameter, Value1) VALUES
    ('PY', 'PHRPA_IMPORT_MODULE', 'PYIMPORT'),
    ('PY', 'REGTAXABLEINCOME', '3001'),
    ('PY', 'IRREGTAXABLEINCOME', '3002'),
    ('PY', 'MONTHREGTAX', '4001'),
    ('PY', 'MONTHIREGTAX', '4002');

INSERT OR IGNORE INTO PCMEPDOCTYPE (Module, DocType, TableName, LastNumber) VALUES ('FIN', 'JV', 'PTRFIJOURNALHDR', 0);

INSERT OR IGNORE INTO SMESSAGE (MessageID, LangID, MessageText) VALUES
    ('000005', 'EN', '{0}'),
    ('MDVAL23', 'EN', 'Field {0} is required.'),
    ('MDDATE', 'EN', 'Field {0} is not a valid date (yyyyMMdd).'),
    ('MDCKLENGTH', 'EN', 'Field {0} is longer than {1} characters.'),
    ('MDCKFORMAT', 'EN', 'Field {0} has a wrong format (at most {1}).'),
    ('MDCKCOMBO', 'EN', 'Value {0} is not valid for {1}.'),
    ('MDCKAUTHORIZATION', 'EN', 'You are not authorized for {0} {1}.'),
    ('MDCKCOL', 'EN', 'Column {0} is missing in the file.'),
    ('UPLOADSTATUS', 'EN', 'Period is closed: {0}'),
    ('UPLOADSTATUSPERIOD', 'EN', 'Period not found: {0}');

COMMIT;

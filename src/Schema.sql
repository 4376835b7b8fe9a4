CREATE TABLE GARROTORProcessed (
	CompanyID int NOT NULL,
	EmailGUID uniqueidentifier NOT NULL,
	APRefNbr nvarchar(15) NULL,
	Processed bit NULL,
	CONSTRAINT PK_GARROTORProcessed PRIMARY KEY (CompanyID, EmailGUID)
);
ALTER TABLE APSetup ADD UsrGARROTORMarkEmailAsProcessed bit NULL, UsrGARROTORAutoCheckPdfFiles bit NULL;
ALTER TABLE EMailAccount ADD UsrGARROTORDisplayInInboxMaint bit NULL;

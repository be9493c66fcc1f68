-- Format metadata read by QueryXmlCreator.CreateFormatXml (TORDEREL.u_ua_MetaFormat joined with u_ua_Datatype).
CREATE TABLE [TORDEREL].[u_ua_Datatype] ([DatatypeId] INT, [Datatype] NVARCHAR(50), [DbDatatype] NVARCHAR(50));
CREATE TABLE [TORDEREL].[u_ua_MetaFormat] ([FormatId] INT, [FormatName] NVARCHAR(50), [FormatString] NVARCHAR(50), [DatatypeId] INT);
INSERT INTO [TORDEREL].[u_ua_Datatype] VALUES (1, 'Zahl', 'decimal'), (2, 'Text', 'VarChar'), (3, 'Datum', 'DATETIME');
INSERT INTO [TORDEREL].[u_ua_MetaFormat] VALUES (1, 'Ganzzahl', '0', 1), (2, 'Text', '@', 2), (3, 'Datum', 'TTMMJJJJ', 3);

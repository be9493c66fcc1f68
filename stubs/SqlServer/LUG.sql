-- Stand-in LuG (Lohn und Gehalt) database (the LuG payroll program's database, not available here):
-- schema and sample rows. Part of the System.Data.SqlClient stand-in (stubs/SqlServer/SqlClient.cs),
-- which loads this script into <DALTEVO root>/P0000000/Daten/LUG.MDF when that file does not exist
-- yet; its functions DATEV.LUG_Enum_Short, LUG_Schalter, LUG_MABeschaeftigt are in LugFunctions.cs.
-- Read by 005 LugDataContext. Dates as 'yyyy-MM-dd HH:mm:ss'.
--
-- Tables (ownerId = the row id the references of k714 point at; here one id per client, 1..4):
--   k714   clients: consultant (Beraternr), client (Mandant_ZMSD_Nr = MDT_Nr), names, and the references
--          MDTVerarbeitungsstand -> k947, SetLohnarten -> k1634, Betriebsstaetten -> k726,
--          Arbeitnehmer -> k550, MDT_FIBU_KOST -> k730
--   k947   billing status: current billing date (M_AktAbrDatum) or, before the first billing, the first
--          month (M_ErsterAbzuschlMonat); the billed month is the one before. Client 4 (3300/77) has none.
--   k1634  wage types;  k726  establishments (Hauptsitz 'J' = head office, its address)
--   k550   employees: number, names, gender (1 = m, 2 = w; one without), street and house number,
--          town, postcode, entry/exit ('yyyyMMdd' or 'yyyyMMdd-yyyyMMdd'), processing state
--   k730   FIBU list per client -> k735 billing runs (Abrechnungsdat = last day of the month) ->
--          k789 single bookings (view k789V): line mark, employee, amount, debit switch (Soll = 1:
--          amount counts negative), wage type, ZuDatum_Buchung = last day of the month the booking
--          belongs to (earlier than the run's month for a recalculation)
-- Pairs: 4711/201, 1234/5, 3000/42 (billing status 2024-02), 3300/77 (no billing status). Runs for
-- January and February 2024.

CREATE TABLE [DATEV].[k714] (ownerId INT PRIMARY KEY, Beraternr INT, Mandant_ZMSD_Nr INT, MDT_Nr INT, Interner_Name NVARCHAR(100),
    MDT_Kurzname NVARCHAR(100), MDTVerarbeitungsstand INT, SetLohnarten INT, Betriebsstaetten INT, Arbeitnehmer INT, MDT_FIBU_KOST INT);
CREATE TABLE [DATEV].[k947] (ownerid INT, M_AktAbrDatum DATETIME, M_ErsterAbzuschlMonat DATETIME);
CREATE TABLE [DATEV].[k1634] (ownerId INT, Lohnartnummer INT, Lohnartenname NVARCHAR(100));
CREATE TABLE [DATEV].[k726] (ownerId INT, Hauptsitz NCHAR(1), Strasse_Nr_Address NVARCHAR(100), Ort_Address NVARCHAR(100), Postleitzahl_Address NVARCHAR(10));
CREATE TABLE [DATEV].[k550] (ownerId INT, Mitarbeiternummer INT, Vorname_Name_MA_Allgemeine_Daten NVARCHAR(100),
    Familienname_Name_MA_Allgemeine_Daten NVARCHAR(100), Geschlecht_MA_Allgemeine_Daten INT, MA_Strasse_Adresse_MA_Allgemeine_Daten NVARCHAR(100),
    MA_Hausnr_Adresse_MA_Allgemeine_Daten NVARCHAR(20), MA_Ort_Adresse_MA_Allgemeine_Daten NVARCHAR(100),
    Duevo_PLZ_Adresse_MA_Allgemeine_Daten NVARCHAR(10), MA_EinAustr_MA_KalVw_MA_Kal NVARCHAR(20), MA_Verarbeitungsstand INT);
CREATE TABLE [DATEV].[k730] (ownerId INT, FIBU_Bu_Liste INT);
CREATE TABLE [DATEV].[k735] (ownerId INT, Abrechnungsdat DATETIME, Einzelbuchungen INT);
CREATE TABLE [DATEV].[k789] (ownerId INT, Zeilenkennzeichen INT, P_Nr INT, Betrag DECIMAL(18,2), Soll INT, LA_Nr INT, ZuDatum_Buchung DATETIME);
CREATE VIEW [DATEV].[k789V] AS SELECT ownerId, Zeilenkennzeichen, P_Nr, Betrag, Soll, LA_Nr, ZuDatum_Buchung FROM [DATEV].[k789];


INSERT INTO [DATEV].[k714] VALUES (1, 4711, 201, 201, 'Autohaus Berg GmbH & Co. KG', 'Autohaus Berg', 1, 1, 1, 1, 1);
INSERT INTO [DATEV].[k714] VALUES (2, 1234, 5, 5, 'Café Mondschein', 'Café Mondschein', 2, 2, 2, 2, 2);
INSERT INTO [DATEV].[k714] VALUES (3, 3000, 42, 42, 'Zimmerei Holzmann OHG', 'Zimmerei Holzmann', 3, 3, 3, 3, 3);
INSERT INTO [DATEV].[k714] VALUES (4, 3300, 77, 77, 'Buchhandlung Seitenweise', 'Seitenweise', 4, 4, 4, 4, 4);

INSERT INTO [DATEV].[k947] VALUES (1, '2024-03-01 00:00:00', '2019-01-01 00:00:00');
INSERT INTO [DATEV].[k947] VALUES (2, NULL, '2024-03-01 00:00:00');
INSERT INTO [DATEV].[k947] VALUES (3, '2024-03-01 00:00:00', '2022-05-01 00:00:00');

INSERT INTO [DATEV].[k1634] VALUES (1, 1000, 'Gehalt');
INSERT INTO [DATEV].[k1634] VALUES (1, 1100, 'Stundenlohn');
INSERT INTO [DATEV].[k1634] VALUES (1, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[k1634] VALUES (1, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[k1634] VALUES (2, 1000, 'Gehalt');
INSERT INTO [DATEV].[k1634] VALUES (2, 1100, 'Stundenlohn');
INSERT INTO [DATEV].[k1634] VALUES (2, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[k1634] VALUES (2, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[k1634] VALUES (3, 1000, 'Gehalt');
INSERT INTO [DATEV].[k1634] VALUES (3, 1100, 'Stundenlohn');
INSERT INTO [DATEV].[k1634] VALUES (3, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[k1634] VALUES (3, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[k1634] VALUES (4, 1000, 'Gehalt');
INSERT INTO [DATEV].[k1634] VALUES (4, 1100, 'Stundenlohn');
INSERT INTO [DATEV].[k1634] VALUES (4, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[k1634] VALUES (4, 4200, 'Sachbezug Gutschein');

INSERT INTO [DATEV].[k726] VALUES (1, 'J', 'Industriestr. 40', 'Nürnberg', '90441');
INSERT INTO [DATEV].[k726] VALUES (1, 'N', 'Lagerweg 2', 'Feucht', '90537');
INSERT INTO [DATEV].[k726] VALUES (2, 'J', 'Hauptmarkt 1', 'Nürnberg', '90403');
INSERT INTO [DATEV].[k726] VALUES (3, 'J', 'Sägewerkstr. 5', 'Roth', '91154');
INSERT INTO [DATEV].[k726] VALUES (4, 'J', 'Lesegasse 3', 'Ansbach', '91522');

INSERT INTO [DATEV].[k550] VALUES (1, 1, 'Julia', 'Berg', 2, 'Karolinenstr.', '12', 'Nürnberg', '90402', '20150101', 1);
INSERT INTO [DATEV].[k550] VALUES (1, 2, 'Stefan', 'Wolf', 1, 'Fürther Str.', '100a', 'Nürnberg', '90429', '20200601', 1);
INSERT INTO [DATEV].[k550] VALUES (1, 3, 'Sam', 'Lehmann', NULL, 'Hallplatz', NULL, 'Nürnberg', '90402', '20230101', 1);
INSERT INTO [DATEV].[k550] VALUES (1, 4, 'Johanna', 'Graf von Stauffenberg-Lautlingen', 2, 'Burgstr.', '1', 'Zirndorf', '90513', '20210401', 1);
INSERT INTO [DATEV].[k550] VALUES (1, 5, 'Otto', 'Alt', 1, 'Ruhestr.', '9', 'Nürnberg', '90461', '20100101-20231231', 1);
INSERT INTO [DATEV].[k550] VALUES (2, 1, 'Clara', 'Mond', 2, 'Sternweg', '3', 'Nürnberg', '90408', '20220101', 1);
INSERT INTO [DATEV].[k550] VALUES (2, 2, 'Ben', 'Kaffee', 1, 'Bohnengasse', '7', 'Fürth', '90762', '20240201', 1);
INSERT INTO [DATEV].[k550] VALUES (3, 1, 'Hans', 'Holzmann', 1, 'Sägewerkstr.', '5', 'Roth', '91154', '20000101', 1);
INSERT INTO [DATEV].[k550] VALUES (4, 1, 'Petra', 'Seite', 2, 'Lesegasse', '3', 'Ansbach', '91522', '20190101', 1);

INSERT INTO [DATEV].[k730] VALUES (1, 1);
INSERT INTO [DATEV].[k730] VALUES (2, 2);
INSERT INTO [DATEV].[k730] VALUES (3, 3);
INSERT INTO [DATEV].[k730] VALUES (4, 4);

INSERT INTO [DATEV].[k735] VALUES (1, '2024-01-31 00:00:00', 11);
INSERT INTO [DATEV].[k735] VALUES (1, '2024-02-29 00:00:00', 12);
INSERT INTO [DATEV].[k735] VALUES (2, '2024-01-31 00:00:00', 21);
INSERT INTO [DATEV].[k735] VALUES (2, '2024-02-29 00:00:00', 22);
INSERT INTO [DATEV].[k735] VALUES (3, '2024-01-31 00:00:00', 31);
INSERT INTO [DATEV].[k735] VALUES (3, '2024-02-29 00:00:00', 32);
INSERT INTO [DATEV].[k735] VALUES (4, '2024-01-31 00:00:00', 41);
INSERT INTO [DATEV].[k735] VALUES (4, '2024-02-29 00:00:00', 42);

INSERT INTO [DATEV].[k789] VALUES (11, 10, 1, 2200.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 30, 1, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 10, 1, 2200.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 1, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 10, 2, 2500.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 30, 2, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 10, 2, 2500.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 2, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 10, 3, 2800.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 30, 3, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 10, 3, 2800.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 3, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 10, 4, 3100.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 30, 4, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 10, 4, 3100.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 4, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 10, 5, 3400.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (11, 30, 5, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 10, 5, 3400.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 5, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (21, 10, 1, 2300.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (21, 30, 1, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (22, 10, 1, 2300.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (22, 30, 1, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (21, 10, 2, 2600.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (21, 30, 2, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (22, 10, 2, 2600.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (22, 30, 2, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (31, 10, 1, 2400.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (31, 30, 1, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (32, 10, 1, 2400.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (32, 30, 1, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (41, 10, 1, 2500.00, 0, 1000, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (41, 30, 1, 44.00, 0, 4200, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (42, 10, 1, 2500.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (42, 30, 1, 44.00, 0, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 20, 1, 60.00, 0, 2000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 20, 2, 0.00, 0, 2000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 30, 2, 44.00, 1, 4200, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 20, 4, 150.00, 0, 1100, '2024-01-31 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (12, 50, 1, 999.00, 0, 1000, '2024-02-29 00:00:00');
INSERT INTO [DATEV].[k789] VALUES (22, 20, 1, 25.50, 1, 2000, '2024-02-29 00:00:00');

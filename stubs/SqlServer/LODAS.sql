-- Stand-in LODAS database (the LODAS payroll program's database, not available here): schema and
-- sample rows. Part of the System.Data.SqlClient stand-in (stubs/SqlServer/SqlClient.cs), which loads
-- this script into <DALTEVO root>/P0000004/Daten/LODAS.MDF when that file does not exist yet. One
-- schema (DATEV, also read as TORDEREL) in one file. Dates as 'yyyy-MM-dd HH:mm:ss'.
--
-- Tables and who reads them:
--   u_lod_mpd_adr_daten            company data per consultant (bnr) / client (mnr): short and long
--                                  name, street, postcode, town        (005 LodasDataContext; CC stand-in)
--   u_lod_mv_mandant_verwaltung    billing status (abrechnung_stand) per pair; pair 2500/99999 has none (005)
--   u_lod_mpd_lohnart              wage types per pair (la_eigene#mpd, la_bezeichnung#mpd)  (005)
--   u_lod_psd_mitarbeiter          employee master data per pair and personnel number (pnr#psd): first
--                                  name, surname, gender ('0' male, '1' female), street, postcode, town,
--                                  e-mail                                                  (CC stand-in)
--   u_lod_abr_buchungen            bookings per pair, employee and month (abr_monat#abr = yyyyMM, the
--                                  month the booking belongs to), wage type, amount (betrag#abr), and
--                                  nachberechnung#abr = 1 for a recalculation booked later for that
--                                  month                                                   (CC stand-in)
--   u_lod_las_zusatz_einstellungen printout language per pair (1 = English)                (006)
--   u_lod_psd_mitarbeiter_pruef    operational personnel number per employee                (006)
--   u_lod_aus_probeauswertungen,   test-run printouts per employee: processing time, evaluation number
--   u_lod_aus_probeabrechnung      (10) / protocol type (0), billing status, printout text (layout
--                                  006_…/Konfig/DB_SchemaProbe_87Zeilen.xml); employee 1 of 4711/101 has an
--                                  older and a newer printout                             (006)
-- Consultant/client pairs: 4711/101, 4711/102, 1234/1, 1001/2 (billing status 2024-02), 2500/99999
-- (no billing status). Bookings for January and February 2024.

CREATE TABLE [DATEV].[u_lod_mpd_adr_daten] (bnr INT, mnr INT, [name_unternehmen_kurz#mad] NVARCHAR(50), [name_unternehmen_lang#mad] NVARCHAR(200),
    [strasse#mad] NVARCHAR(100), [plz#mad] NVARCHAR(10), [ort#mad] NVARCHAR(100));
CREATE TABLE [DATEV].[u_lod_mv_mandant_verwaltung] (bnr INT, mnr INT, abrechnung_stand DATETIME);
CREATE TABLE [DATEV].[u_lod_mpd_lohnart] (bnr INT, mnr INT, [la_eigene#mpd] INT, [la_bezeichnung#mpd] NVARCHAR(100));
CREATE TABLE [DATEV].[u_lod_psd_mitarbeiter] (bnr INT, mnr INT, [pnr#psd] INT, [vorname#psd] NVARCHAR(100), [familienname#psd] NVARCHAR(100),
    [geschlecht#psd] NVARCHAR(1), [strasse#psd] NVARCHAR(100), [plz#psd] NVARCHAR(10), [ort#psd] NVARCHAR(100), [email#psd] NVARCHAR(256));
CREATE TABLE [DATEV].[u_lod_abr_buchungen] (bnr INT, mnr INT, [pnr#psd] INT, [abr_monat#abr] INT, [la_eigene#mpd] INT, [betrag#abr] DECIMAL(18,2),
    [nachberechnung#abr] INT);
CREATE TABLE [DATEV].[u_lod_las_zusatz_einstellungen] (bnr INT, mnr INT, [ausg_brut_netto_abr_engl#mpd] INT);
CREATE TABLE [DATEV].[u_lod_psd_mitarbeiter_pruef] (bnr INT, mnr INT, [pnr#psd] INT, [pnr_betriebliche#psd] NVARCHAR(20));
CREATE TABLE [DATEV].[u_lod_aus_probeauswertungen] (bnr INT, mnr INT, [pnr#psd] INT, [verarbeitungszeit#aus] DATETIME, [auswertungs_nr#aus] INT,
    [abrechnung_stand#aus] DATETIME, [probeabrechnung_inhalt#aus] NTEXT);
CREATE TABLE [DATEV].[u_lod_aus_probeabrechnung] (bnr INT, mnr INT, [pnr#psd] INT, [verarbeitungszeit#aus] DATETIME, [protokolltyp#aus] INT,
    [abrechnung_stand#aus] DATETIME, [probeabrechnung_inhalt#aus] NTEXT);


INSERT INTO [DATEV].[u_lod_mpd_adr_daten] VALUES (4711, 101, 'Bäckerei Sonnenschein', 'Bäckerei Sonnenschein GmbH', 'Marktplatz 3', '90403', 'Nürnberg');
INSERT INTO [DATEV].[u_lod_mpd_adr_daten] VALUES (4711, 102, NULL, 'Metallbau Keller Gesellschaft mit beschränkter Haftung', 'Industriestr. 17', '90765', 'Fürth');
INSERT INTO [DATEV].[u_lod_mpd_adr_daten] VALUES (1234, 1, 'Gärtnerei Blum', 'Gärtnerei Blum e.K.', 'Am Anger 8', '91054', 'Erlangen');
INSERT INTO [DATEV].[u_lod_mpd_adr_daten] VALUES (1001, 2, 'Praxis Dr. Lind', 'Zahnarztpraxis Dr. Lind', 'Lindenallee 1', '90409', 'Nürnberg');
INSERT INTO [DATEV].[u_lod_mpd_adr_daten] VALUES (2500, 99999, 'Kiosk Brandt', 'Kiosk Brandt Inh. Lisa Brandt', 'Bahnhofplatz 2', '91126', 'Schwabach');

INSERT INTO [DATEV].[u_lod_mv_mandant_verwaltung] VALUES (4711, 101, '2024-02-01 00:00:00');
INSERT INTO [DATEV].[u_lod_mv_mandant_verwaltung] VALUES (4711, 101, '2024-03-01 00:00:00');
INSERT INTO [DATEV].[u_lod_mv_mandant_verwaltung] VALUES (4711, 102, '2024-02-01 00:00:00');
INSERT INTO [DATEV].[u_lod_mv_mandant_verwaltung] VALUES (1234, 1, '2024-02-01 00:00:00');
INSERT INTO [DATEV].[u_lod_mv_mandant_verwaltung] VALUES (1001, 2, '2024-02-01 00:00:00');

INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 101, 1000, 'Gehalt');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 101, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 101, 3100, 'Urlaubsgeld');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 101, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 102, 1000, 'Gehalt');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 102, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 102, 3100, 'Urlaubsgeld');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (4711, 102, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1234, 1, 1000, 'Gehalt');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1234, 1, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1234, 1, 3100, 'Urlaubsgeld');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1234, 1, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1001, 2, 1000, 'Gehalt');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1001, 2, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1001, 2, 3100, 'Urlaubsgeld');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (1001, 2, 4200, 'Sachbezug Gutschein');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (2500, 99999, 1000, 'Gehalt');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (2500, 99999, 2000, 'Fahrtkostenzuschuss');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (2500, 99999, 3100, 'Urlaubsgeld');
INSERT INTO [DATEV].[u_lod_mpd_lohnart] VALUES (2500, 99999, 4200, 'Sachbezug Gutschein');

INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 101, 1, 'Anna', 'Schmidt', '1', 'Hauptstr. 5', '90402', 'Nürnberg', 'anna.schmidt@example.org');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 101, 2, 'Peter', 'Müller', '0', 'Bahnhofweg 12a', '90762', 'Fürth', NULL);
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 101, 3, 'Maximilian', 'Hohenzollern-Sigmaringen', '0', 'Schlossgasse 1', '91052', 'Erlangen', NULL);
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 101, 4, 'Lena', 'Vogel', '1', 'Finkenweg 7', '90411', 'Nürnberg', 'lena.vogel@example.org');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 102, 1, 'Karl', 'Keller', '0', 'Werkstr. 2', '90765', 'Fürth', NULL);
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (4711, 102, 2, 'Eva', 'Stein', '1', 'Gartenstr. 9', '90768', 'Fürth', 'eva.stein@example.org');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (1234, 1, 1, 'Jonas', 'Blum', '0', 'Am Anger 8', '91054', 'Erlangen', NULL);
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (1234, 1, 2, 'Mia', 'Rose', '1', 'Rosenweg 4', '91056', 'Erlangen', 'mia.rose@example.org');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (1001, 2, 1, 'Tom', 'Weber', '0', 'Weberstr. 11', '90419', 'Nürnberg', NULL);
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter] VALUES (2500, 99999, 1, 'Lisa', 'Brandt', '1', 'Bahnhofplatz 2', '91126', 'Schwabach', NULL);

INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202401, 1000, 2250.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202402, 1000, 2250.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202401, 1000, 2500.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202402, 1000, 2500.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 3, 202401, 1000, 2750.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 3, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 3, 202402, 1000, 2750.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 3, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 4, 202401, 1000, 3000.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 4, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 4, 202402, 1000, 3000.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 4, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 1, 202401, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 1, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 1, 202402, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 1, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 2, 202401, 1000, 2600.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 2, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 2, 202402, 1000, 2600.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 2, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 1, 202401, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 1, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 1, 202402, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 1, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 2, 202401, 1000, 2600.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 2, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 2, 202402, 1000, 2600.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 2, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1001, 2, 1, 202401, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1001, 2, 1, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1001, 2, 1, 202402, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1001, 2, 1, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (2500, 99999, 1, 202401, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (2500, 99999, 1, 202401, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (2500, 99999, 1, 202402, 1000, 2350.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (2500, 99999, 1, 202402, 4200, 50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202402, 2000, 45.50, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202402, 2000, 0.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 2, 202402, 4200, -50.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 3, 202401, 3100, 500.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 4, 202401, 4200, 25.00, 1);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 101, 1, 202401, 1000, -120.00, 1);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (4711, 102, 1, 202402, 2000, 0.00, 0);
INSERT INTO [DATEV].[u_lod_abr_buchungen] VALUES (1234, 1, 2, 202402, 3100, -75.25, 0);

INSERT INTO [DATEV].[u_lod_las_zusatz_einstellungen] VALUES (4711, 101, 0);
INSERT INTO [DATEV].[u_lod_las_zusatz_einstellungen] VALUES (4711, 102, 0);

INSERT INTO [DATEV].[u_lod_psd_mitarbeiter_pruef] VALUES (4711, 101, 1, 'B-101-001');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter_pruef] VALUES (4711, 101, 2, 'B-101-002');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter_pruef] VALUES (4711, 101, 3, 'B-101-003');
INSERT INTO [DATEV].[u_lod_psd_mitarbeiter_pruef] VALUES (4711, 101, 4, 'B-101-004');

INSERT INTO [DATEV].[u_lod_aus_probeauswertungen] VALUES (4711, 101, 1, '2024-03-01 08:00:00', 10, '2024-02-01 00:00:00', '@A@ Probeabrechnung Brutto/Netto
Berater/Mandant/Pers.-Nr.      4711/101/00001
Abrechnungsmonat               Februar 2024
Name                           Anna Schmidt
Eintritt                       01.04.2019

LA   Bezeichnung                         Betrag
1000 Gehalt                            2.200,00




NBA  Netto-Be-/Abzuege                   Betrag



Brutto dieser Seite                    2.200,00
Auszahlungsbetrag                      1.496,00








                                        Seite 1

-----------------------------------------------
');
INSERT INTO [DATEV].[u_lod_aus_probeauswertungen] VALUES (4711, 101, 1, '2024-03-04 09:15:00', 10, '2024-02-01 00:00:00', '@A@ Probeabrechnung Brutto/Netto
Berater/Mandant/Pers.-Nr.      4711/101/00001
Abrechnungsmonat               Februar 2024
Name                           Anna Schmidt
Eintritt                       01.04.2019

LA   Bezeichnung                         Betrag
1000 Gehalt                            2.250,00
4200 Sachbezug Gutschein                  50,00
2000 Fahrtkostenzuschuss                  45,50


NBA  Netto-Be-/Abzuege                   Betrag



Brutto dieser Seite                    2.345,50
Auszahlungsbetrag                      1.594,94








                                        Seite 1

-----------------------------------------------
');
INSERT INTO [DATEV].[u_lod_aus_probeauswertungen] VALUES (4711, 101, 2, '2024-03-04 09:15:00', 10, '2024-02-01 00:00:00', '@A@ Probeabrechnung Brutto/Netto
Berater/Mandant/Pers.-Nr.      4711/101/00002
Abrechnungsmonat               Februar 2024
Name                           Peter Müller
Eintritt                       15.01.2020

LA   Bezeichnung                         Betrag
1000 Gehalt                            2.500,00
4200 Sachbezug Gutschein                  50,00



NBA  Netto-Be-/Abzuege                   Betrag
4200 Sachbezug Gutschein                 50,00-


Brutto dieser Seite                    2.550,00
Auszahlungsbetrag                      1.684,00








                                        Seite 1

-----------------------------------------------
');
INSERT INTO [DATEV].[u_lod_aus_probeauswertungen] VALUES (4711, 101, 3, '2024-03-04 09:15:00', 10, '2024-02-01 00:00:00', '@A@ Probeabrechnung Brutto/Netto
Berater/Mandant/Pers.-Nr.      4711/101/00003
Abrechnungsmonat               Februar 2024
Name                           Maximilian Hohenzollern-Sigmaringen
Eintritt                       01.03.2021

LA   Bezeichnung                         Betrag
1000 Gehalt                            2.750,00
4200 Sachbezug Gutschein                  50,00



NBA  Netto-Be-/Abzuege                   Betrag



Brutto dieser Seite                    2.800,00
Auszahlungsbetrag                      1.904,00








                                        Seite 1

-----------------------------------------------
');
INSERT INTO [DATEV].[u_lod_aus_probeauswertungen] VALUES (4711, 101, 4, '2024-03-04 09:15:00', 10, '2024-02-01 00:00:00', '@A@ Probeabrechnung Brutto/Netto
Berater/Mandant/Pers.-Nr.      4711/101/00004
Abrechnungsmonat               Februar 2024
Name                           Lena Vogel
Eintritt                       01.07.2022

LA   Bezeichnung                         Betrag
1000 Gehalt                            3.000,00
4200 Sachbezug Gutschein                  50,00



NBA  Netto-Be-/Abzuege                   Betrag



Brutto dieser Seite                    3.050,00
Auszahlungsbetrag                      2.074,00








                                        Seite 1

-----------------------------------------------
');

INSERT INTO [DATEV].[u_lod_aus_probeabrechnung] SELECT bnr, mnr, [pnr#psd], [verarbeitungszeit#aus], 0, [abrechnung_stand#aus], [probeabrechnung_inhalt#aus]
    FROM [DATEV].[u_lod_aus_probeauswertungen];

-- Schema and seed of the program's parameter database (data\db.sqlite), created on the first start.
-- The tables follow the EF Core conventions the entities of QuataTix.Models.POCO map to; foreign
-- keys are not enforced (DatabaseContext opens the database with ForeignKeys=false).

CREATE TABLE "Descriptions" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Descriptions" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "Units" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Units" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "UpdateConditions" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_UpdateConditions" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "Details" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Details" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "SignalGroups" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_SignalGroups" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "ParameterGroups" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_ParameterGroups" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL,
    "ParentGroupId" INTEGER NULL REFERENCES "ParameterGroups" ("Id")
);

CREATE TABLE "StatusGroups" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_StatusGroups" PRIMARY KEY AUTOINCREMENT,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL,
    "CanInverse" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "InstructionTypes" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_InstructionTypes" PRIMARY KEY AUTOINCREMENT,
    "Value" INTEGER NOT NULL,
    "IsControlMode" INTEGER NOT NULL DEFAULT 0,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

CREATE TABLE "SamplingRates" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_SamplingRates" PRIMARY KEY AUTOINCREMENT,
    "Frequency" REAL NOT NULL,
    "SyncCode" INTEGER NOT NULL,
    "AsyncCode" INTEGER NOT NULL,
    "IsSync" INTEGER NOT NULL DEFAULT 0,
    "IsAsync" INTEGER NOT NULL DEFAULT 0,
    "NameEng" TEXT NULL,
    "NameRus" TEXT NULL,
    "NameZho" TEXT NULL
);

-- Every column but Id and Type is a parameter of the same abbreviation (ConfigurationManager).
CREATE TABLE "DriveTypes" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_DriveTypes" PRIMARY KEY AUTOINCREMENT,
    "Type" TEXT NULL,
    "DT" INTEGER NOT NULL
);

-- Every column but Id, Type and IsVisible is a parameter of the same abbreviation.
CREATE TABLE "Motors" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Motors" PRIMARY KEY AUTOINCREMENT,
    "Type" TEXT NULL,
    "MT" INTEGER NOT NULL,
    "IsVisible" INTEGER NOT NULL DEFAULT 1
);

-- IndexSW is the one-byte address on the serial link (0xFF is the link probe, never a parameter);
-- the raw value is 16 bits, Value = raw * Scale, signed when MinValue is negative.
CREATE TABLE "Parameters" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Parameters" PRIMARY KEY AUTOINCREMENT,
    "IndexBS" TEXT NULL,
    "IndexSW" INTEGER NOT NULL,
    "Abbreviation" TEXT NULL,
    "ReadOnly" INTEGER NOT NULL DEFAULT 0,
    "GroupId" INTEGER NULL REFERENCES "ParameterGroups" ("Id"),
    "DescriptionId" INTEGER NULL REFERENCES "Descriptions" ("Id"),
    "UnitId" INTEGER NULL REFERENCES "Units" ("Id"),
    "UpdateConditionId" INTEGER NULL REFERENCES "UpdateConditions" ("Id"),
    "DetailId" INTEGER NULL REFERENCES "Details" ("Id"),
    "Value" TEXT NOT NULL DEFAULT '0',
    "MinValue" TEXT NOT NULL DEFAULT '-32768',
    "MaxValue" TEXT NOT NULL DEFAULT '32767',
    "Scale" TEXT NOT NULL DEFAULT '1',
    "DefaultValue" TEXT NULL
);

-- IndexSW is that of the status word (a parameter) the bit belongs to.
CREATE TABLE "Statuses" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Statuses" PRIMARY KEY AUTOINCREMENT,
    "Abbreviation" TEXT NULL,
    "IndexSW" INTEGER NOT NULL,
    "BitNumber" INTEGER NOT NULL,
    "GroupId" INTEGER NOT NULL REFERENCES "StatusGroups" ("Id"),
    "DescriptionId" INTEGER NULL REFERENCES "Descriptions" ("Id")
);

-- IndexSW is the signal code the channel selectors (CH1SEL..CH4SEL, MDTYP1/2) take; 0 is no signal.
CREATE TABLE "OscilloscopeSignals" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_OscilloscopeSignals" PRIMARY KEY AUTOINCREMENT,
    "IndexSW" INTEGER NOT NULL,
    "Abbreviation" TEXT NULL,
    "ShortNameEng" TEXT NULL,
    "ShortNameRus" TEXT NULL,
    "ShortNameZho" TEXT NULL,
    "Scale" REAL NOT NULL DEFAULT 1,
    "SignedValue" INTEGER NOT NULL DEFAULT 0,
    "IsLogic" INTEGER NOT NULL DEFAULT 0,
    "SortIndex" INTEGER NOT NULL DEFAULT 0,
    "GroupId" INTEGER NULL REFERENCES "SignalGroups" ("Id"),
    "UnitId" INTEGER NULL REFERENCES "Units" ("Id"),
    "DescriptionId" INTEGER NULL REFERENCES "Descriptions" ("Id")
);

CREATE TABLE "LogicOscilloscopeSignals" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_LogicOscilloscopeSignals" PRIMARY KEY AUTOINCREMENT,
    "IndexBS" TEXT NULL,
    "IndexSW" INTEGER NOT NULL,
    "BitNumber" INTEGER NOT NULL,
    "Abbreviation" TEXT NULL,
    "ShortNameEng" TEXT NULL,
    "ShortNameRus" TEXT NULL,
    "ShortNameZho" TEXT NULL,
    "DescriptionId" INTEGER NULL REFERENCES "Descriptions" ("Id")
);

INSERT INTO "Units" ("Id", "NameEng") VALUES
    (1, '-'),
    (2, 'rpm'),
    (3, 'A'),
    (4, 'V'),
    (5, 'Hz'),
    (6, '°C'),
    (7, 'inc');
INSERT INTO "UpdateConditions" ("Id", "NameEng") VALUES
    (1, 'Only while the servo is disabled'),
    (2, 'After a reset'),
    (3, 'Immediately');
INSERT INTO "Details" ("Id", "NameEng") VALUES
    (1, '1 - current
2 - speed
3 - position');
INSERT INTO "ParameterGroups" ("Id", "NameEng", "ParentGroupId") VALUES
    (1, 'Service', NULL),
    (2, 'Monitor', NULL),
    (3, 'Control', NULL),
    (4, 'Functional generator', NULL),
    (5, 'Oscilloscope', NULL),
    (6, 'Filters', NULL),
    (7, 'Speed controller', 3);
INSERT INTO "StatusGroups" ("Id", "NameEng", "CanInverse") VALUES
    (1, 'Service', 0),
    (2, 'Drive state', 0),
    (3, 'Digital inputs', 1),
    (5, 'Errors', 0),
    (6, 'Critical errors', 0),
    (7, 'Warnings', 0);
INSERT INTO "SignalGroups" ("Id", "NameEng") VALUES
    (1, 'Speed'),
    (2, 'Current'),
    (3, 'Other'),
    (4, 'Digital');
INSERT INTO "InstructionTypes" ("Id", "Value", "IsControlMode", "NameEng") VALUES
    (1, 0, 0, 'Disabled'),
    (2, 1, 1, 'Program (functional generator)'),
    (3, 2, 0, 'Pulse/direction'),
    (4, 3, 0, 'Analog input');
INSERT INTO "SamplingRates" ("Id", "Frequency", "SyncCode", "AsyncCode", "IsSync", "IsAsync", "NameEng") VALUES
    (1, 1000, 1, 1, 1, 1, '1000 Hz'),
    (2, 500, 2, 2, 1, 1, '500 Hz'),
    (3, 100, 3, 10, 1, 1, '100 Hz');
INSERT INTO "DriveTypes" ("Id", "Type", "DT") VALUES
    (1, 'Test converter', 1);
INSERT INTO "Motors" ("Id", "Type", "MT", "IsVisible") VALUES
    (1, 'Test motor', 1, 1),
    (2, 'Hidden motor', 2, 0);
INSERT INTO "Descriptions" ("Id", "NameEng") VALUES
    (1, 'Converter type'),
    (2, 'Motor type'),
    (3, 'Hardware version'),
    (4, 'Firmware version'),
    (5, 'Software version'),
    (6, 'Serial number, high word'),
    (7, 'Serial number, low word'),
    (8, 'Status word'),
    (9, 'Digital inputs'),
    (10, 'Errors'),
    (11, 'Warnings'),
    (12, 'Oscilloscope mode: 0 - internal recorder, 1 - synchronous'),
    (13, 'Operation mode'),
    (14, 'Instruction interface'),
    (15, 'Enable mode'),
    (16, 'Motor mode'),
    (17, 'Inversion of the digital inputs'),
    (18, 'Encoder resolution'),
    (19, 'Nominal motor speed'),
    (20, 'Speed command smoothing'),
    (21, 'Speed command filter enable'),
    (22, 'Speed setpoint'),
    (23, 'Current setpoint'),
    (24, 'Torque setpoint'),
    (25, 'Position setpoint'),
    (26, 'Actual speed'),
    (27, 'Actual current'),
    (28, 'Actual torque'),
    (29, 'Actual position'),
    (30, 'Analog input voltage'),
    (31, 'Pulse input frequency'),
    (32, 'Position error'),
    (33, 'DC link voltage'),
    (34, 'Rotor angle'),
    (35, 'Analog output A'),
    (36, 'Analog output B'),
    (37, 'Heatsink temperature'),
    (38, 'Internal instruction type'),
    (39, 'Internal instruction repeats'),
    (40, 'Internal instruction parameter 1'),
    (41, 'Internal instruction parameter 2'),
    (42, 'Internal instruction parameter 3'),
    (43, 'Internal instruction parameter 4'),
    (44, 'Unit of internal instruction parameter 1'),
    (45, 'Unit of internal instruction parameter 2'),
    (46, 'Unit of internal instruction parameter 3'),
    (47, 'Unit of internal instruction parameter 4'),
    (48, 'Recorder sampling rate code'),
    (49, 'Channel 1 signal'),
    (50, 'Channel 2 signal'),
    (51, 'Channel 3 signal'),
    (52, 'Channel 4 signal'),
    (53, 'Trigger type'),
    (54, 'Trigger source channel'),
    (55, 'Trigger level'),
    (56, 'Trigger position'),
    (57, 'Recorded trigger position'),
    (58, 'Synchronous oscilloscope sampling rate code'),
    (59, 'Synchronous channel 1 signal'),
    (60, 'Synchronous channel 2 signal'),
    (61, 'Filter 1 type'),
    (62, 'Filter 1 frequency'),
    (63, 'Filter 1 quality factor'),
    (64, 'Filter 1 gain'),
    (65, 'Filter 1 numerator coefficient 0'),
    (66, 'Filter 1 numerator coefficient 1'),
    (67, 'Filter 1 numerator coefficient 2'),
    (68, 'Filter 1 denominator coefficient 1'),
    (69, 'Filter 1 denominator coefficient 2'),
    (70, 'Filter 2 type'),
    (71, 'Filter 2 frequency'),
    (72, 'Filter 2 quality factor'),
    (73, 'Filter 2 gain'),
    (74, 'Filter 2 numerator coefficient 0'),
    (75, 'Filter 2 numerator coefficient 1'),
    (76, 'Filter 2 numerator coefficient 2'),
    (77, 'Filter 2 denominator coefficient 1'),
    (78, 'Filter 2 denominator coefficient 2'),
    (101, 'Power on'),
    (102, 'Hardware enable'),
    (103, 'Servo enabled'),
    (104, 'Servo ready'),
    (105, 'Motion started'),
    (106, 'Motion in execution'),
    (107, 'Digital input 0'),
    (108, 'Digital input 1'),
    (109, 'Digital input 2'),
    (110, 'Digital input 3'),
    (111, 'Digital input 4'),
    (112, 'Digital input 5'),
    (113, 'Digital input 6'),
    (114, 'Digital input 7'),
    (115, 'Digital input 8'),
    (116, 'Digital input 9'),
    (117, 'Digital input 10'),
    (118, 'Digital input 11'),
    (119, 'Digital input 12'),
    (120, 'Digital input 13'),
    (121, 'Digital input 14'),
    (122, 'Digital input 15'),
    (123, 'Overcurrent'),
    (124, 'Hardware fault'),
    (125, 'Overtemperature'),
    (201, 'No signal'),
    (202, 'Current setpoint'),
    (203, 'Actual current'),
    (204, 'Speed setpoint'),
    (205, 'Actual speed'),
    (206, 'Digital inputs'),
    (207, 'Position setpoint'),
    (208, 'Actual position'),
    (209, 'Encoder Z signal state'),
    (210, 'Commutation state'),
    (301, 'Digital input 0'),
    (302, 'Digital input 1');
INSERT INTO "Parameters" ("Id", "IndexBS", "IndexSW", "Abbreviation", "Value", "MinValue", "MaxValue", "Scale", "ReadOnly", "GroupId", "DescriptionId", "UnitId", "UpdateConditionId", "DetailId") VALUES
    (1, 'p1', 19, 'DT', '1', '0', '65535', '1', 0, 1, 1, 1, 2, NULL),
    (2, 'p2', 80, 'MT', '1', '0', '65535', '1', 0, 1, 2, 1, 2, NULL),
    (3, 'p3', 1, 'HVER', '1', '0', '65535', '1', 1, 1, 3, 1, 3, NULL),
    (4, 'p4', 2, 'FVER', '1', '0', '65535', '1', 1, 1, 4, 1, 3, NULL),
    (5, 'p5', 3, 'SVER', '1', '0', '65535', '1', 1, 1, 5, 1, 3, NULL),
    (6, 'p6', 4, 'SNH', '0', '0', '65535', '1', 0, 1, 6, 1, 3, NULL),
    (7, 'p7', 5, 'SNL', '0', '0', '65535', '1', 0, 1, 7, 1, 3, NULL),
    (8, 'p8', 6, 'STAT', '0', '0', '65535', '1', 1, 1, 8, 1, 3, NULL),
    (9, 'p9', 7, 'DIN', '0', '0', '65535', '1', 1, 1, 9, 1, 3, NULL),
    (10, 'p10', 8, 'ERR', '0', '0', '65535', '1', 1, 1, 10, 1, 3, NULL),
    (11, 'p11', 9, 'WARN', '0', '0', '65535', '1', 1, 1, 11, 1, 3, NULL),
    (12, 'p12', 10, 'OSCMOD', '0', '0', '1', '1', 0, 1, 12, 1, 3, NULL),
    (13, 'p13', 11, 'OPMOD', '2', '1', '3', '1', 0, 3, 13, 1, 1, 1),
    (14, 'p14', 12, 'INST', '1', '0', '3', '1', 0, 3, 14, 1, 1, NULL),
    (15, 'p15', 13, 'ENMOD', '0', '0', '1', '1', 0, 3, 15, 1, 2, NULL),
    (16, 'p16', 14, 'MTMOD', '0', '0', '1', '1', 0, 3, 16, 1, 2, NULL),
    (17, 'p17', 15, 'DINLEV', '0', '0', '65535', '1', 0, 3, 17, 1, 3, NULL),
    (18, 'p18', 16, 'ENCR', '2500', '1', '32767', '1', 0, 3, 18, 7, 2, NULL),
    (19, 'p19', 17, 'MRV', '3000', '0', '32767', '1', 0, 3, 19, 2, 3, NULL),
    (20, 'p20', 18, 'VRSFT', '0', '0', '32767', '1', 0, 7, 20, 1, 3, NULL),
    (21, 'p21', 20, 'VFLEN', '0', '0', '1', '1', 0, 7, 21, 1, 3, NULL),
    (22, 'p22', 32, 'VSET', '0', '-32768', '32767', '1', 1, 2, 22, 2, 3, NULL),
    (23, 'p23', 33, 'ISET', '0', '-327.68', '327.67', '0.01', 1, 2, 23, 3, 3, NULL),
    (24, 'p24', 34, 'TSET', '0', '-32768', '32767', '1', 1, 2, 24, 1, 3, NULL),
    (25, 'p25', 35, 'PSET', '0', '-32768', '32767', '1', 1, 2, 25, 7, 3, NULL),
    (26, 'p26', 36, 'VACT', '0', '-32768', '32767', '1', 1, 2, 26, 2, 3, NULL),
    (27, 'p27', 37, 'IACT', '0', '-327.68', '327.67', '0.01', 1, 2, 27, 3, 3, NULL),
    (28, 'p28', 38, 'TACT', '0', '-32768', '32767', '1', 1, 2, 28, 1, 3, NULL),
    (29, 'p29', 39, 'PACT', '0', '-32768', '32767', '1', 1, 2, 29, 7, 3, NULL),
    (30, 'p30', 40, 'AINVOL', '0', '-327.68', '327.67', '0.01', 1, 2, 30, 4, 3, NULL),
    (31, 'p31', 41, 'PINFRQ', '0', '0', '65535', '1', 1, 2, 31, 5, 3, NULL),
    (32, 'p32', 42, 'PERR', '0', '-32768', '32767', '1', 1, 2, 32, 7, 3, NULL),
    (33, 'p33', 43, 'VDC', '0', '0', '6553.5', '0.1', 1, 2, 33, 4, 3, NULL),
    (34, 'p34', 44, 'THETA', '0', '0', '65535', '1', 1, 2, 34, 1, 3, NULL),
    (35, 'p35', 45, 'DACHA', '0', '0', '4096', '1', 1, 2, 35, 1, 3, NULL),
    (36, 'p36', 46, 'DACHB', '0', '0', '4096', '1', 1, 2, 36, 1, 3, NULL),
    (37, 'p37', 47, 'NTC', '0', '-3276.8', '3276.7', '0.1', 1, 2, 37, 6, 3, NULL),
    (38, 'p38', 48, 'IIT', '1', '0', '4', '1', 0, 4, 38, 1, 3, NULL),
    (39, 'p39', 49, 'PCRT', '1', '0', '32767', '1', 0, 4, 39, 1, 3, NULL),
    (40, 'p40', 50, 'IIP1V', '1', '-32768', '32767', '1', 0, 4, 40, 1, 3, NULL),
    (41, 'p41', 51, 'IIP2V', '0', '-32768', '32767', '1', 0, 4, 41, 1, 3, NULL),
    (42, 'p42', 52, 'IIP3V', '2', '-32768', '32767', '1', 0, 4, 42, 1, 3, NULL),
    (43, 'p43', 53, 'IIP4V', '1', '-32768', '32767', '1', 0, 4, 43, 1, 3, NULL),
    (44, 'p44', 54, 'IIP1U', '0', '0', '15', '1', 0, 4, 44, 1, 3, NULL),
    (45, 'p45', 55, 'IIP2U', '0', '0', '15', '1', 0, 4, 45, 1, 3, NULL),
    (46, 'p46', 56, 'IIP3U', '0', '0', '15', '1', 0, 4, 46, 1, 3, NULL),
    (47, 'p47', 57, 'IIP4U', '0', '0', '15', '1', 0, 4, 47, 1, 3, NULL),
    (48, 'p48', 64, 'RCFREQ', '1', '1', '10', '1', 0, 5, 48, 1, 3, NULL),
    (49, 'p49', 65, 'CH1SEL', '7', '0', '255', '1', 0, 5, 49, 1, 3, NULL),
    (50, 'p50', 66, 'CH2SEL', '8', '0', '255', '1', 0, 5, 50, 1, 3, NULL),
    (51, 'p51', 67, 'CH3SEL', '3', '0', '255', '1', 0, 5, 51, 1, 3, NULL),
    (52, 'p52', 68, 'CH4SEL', '4', '0', '255', '1', 0, 5, 52, 1, 3, NULL),
    (53, 'p53', 69, 'TRGTYP', '0', '0', '4', '1', 0, 5, 53, 1, 3, NULL),
    (54, 'p54', 70, 'TRGSRC', '1', '1', '4', '1', 0, 5, 54, 1, 3, NULL),
    (55, 'p55', 71, 'TRGLEV', '0', '-32768', '32767', '1', 0, 5, 55, 1, 3, NULL),
    (56, 'p56', 72, 'TRGPOS', '0', '0', '2047', '1', 0, 5, 56, 1, 3, NULL),
    (57, 'p57', 73, 'OSCTRG', '0', '0', '65535', '1', 1, 5, 57, 1, 3, NULL),
    (58, 'p58', 74, 'MDFRQ', '1', '1', '3', '1', 0, 5, 58, 1, 3, NULL),
    (59, 'p59', 75, 'MDTYP1', '7', '0', '255', '1', 0, 5, 59, 1, 3, NULL),
    (60, 'p60', 76, 'MDTYP2', '8', '0', '255', '1', 0, 5, 60, 1, 3, NULL),
    (61, 'p61', 96, 'F1TYPE', '0', '0', '4', '1', 0, 6, 61, 1, 3, NULL),
    (62, 'p62', 97, 'F1FRE', '1000', '0', '32767', '1', 0, 6, 62, 5, 3, NULL),
    (63, 'p63', 98, 'F1QUA', '0.7', '0', '327.67', '0.01', 0, 6, 63, 1, 3, NULL),
    (64, 'p64', 99, 'F1GL', '1', '-327.68', '327.67', '0.01', 0, 6, 64, 1, 3, NULL),
    (65, 'p65', 100, 'F1NUM0', '1', '-3.2768', '3.2767', '0.0001', 0, 6, 65, 1, 3, NULL),
    (66, 'p66', 101, 'F1NUM1', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 66, 1, 3, NULL),
    (67, 'p67', 102, 'F1NUM2', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 67, 1, 3, NULL),
    (68, 'p68', 103, 'F1DEN1', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 68, 1, 3, NULL),
    (69, 'p69', 104, 'F1DEN2', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 69, 1, 3, NULL),
    (70, 'p70', 105, 'F2TYPE', '0', '0', '4', '1', 0, 6, 70, 1, 3, NULL),
    (71, 'p71', 106, 'F2FRE', '1000', '0', '32767', '1', 0, 6, 71, 5, 3, NULL),
    (72, 'p72', 107, 'F2QUA', '0.7', '0', '327.67', '0.01', 0, 6, 72, 1, 3, NULL),
    (73, 'p73', 108, 'F2GL', '1', '-327.68', '327.67', '0.01', 0, 6, 73, 1, 3, NULL),
    (74, 'p74', 109, 'F2NUM0', '1', '-3.2768', '3.2767', '0.0001', 0, 6, 74, 1, 3, NULL),
    (75, 'p75', 110, 'F2NUM1', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 75, 1, 3, NULL),
    (76, 'p76', 111, 'F2NUM2', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 76, 1, 3, NULL),
    (77, 'p77', 112, 'F2DEN1', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 77, 1, 3, NULL),
    (78, 'p78', 113, 'F2DEN2', '0', '-3.2768', '3.2767', '0.0001', 0, 6, 78, 1, 3, NULL);
INSERT INTO "Statuses" ("Id", "Abbreviation", "IndexSW", "BitNumber", "GroupId", "DescriptionId") VALUES
    (1, 'PWRON', 6, 0, 2, 101),
    (2, 'HWEN', 6, 1, 2, 102),
    (3, 'SVEN', 6, 2, 2, 103),
    (4, 'SVDRY', 6, 3, 2, 104),
    (5, 'MSTA', 6, 4, 2, 105),
    (6, 'MIES', 6, 5, 2, 106),
    (7, 'DIN0', 7, 0, 3, 107),
    (8, 'DIN1', 7, 1, 3, 108),
    (9, 'DIN2', 7, 2, 3, 109),
    (10, 'DIN3', 7, 3, 3, 110),
    (11, 'DIN4', 7, 4, 3, 111),
    (12, 'DIN5', 7, 5, 3, 112),
    (13, 'DIN6', 7, 6, 3, 113),
    (14, 'DIN7', 7, 7, 3, 114),
    (15, 'DIN8', 7, 8, 3, 115),
    (16, 'DIN9', 7, 9, 3, 116),
    (17, 'DIN10', 7, 10, 3, 117),
    (18, 'DIN11', 7, 11, 3, 118),
    (19, 'DIN12', 7, 12, 3, 119),
    (20, 'DIN13', 7, 13, 3, 120),
    (21, 'DIN14', 7, 14, 3, 121),
    (22, 'DIN15', 7, 15, 3, 122),
    (23, 'OVC', 8, 0, 5, 123),
    (24, 'HWFLT', 8, 1, 6, 124),
    (25, 'OVT', 9, 0, 7, 125);
INSERT INTO "OscilloscopeSignals" ("Id", "IndexSW", "Abbreviation", "ShortNameEng", "Scale", "SignedValue", "IsLogic", "SortIndex", "GroupId", "UnitId", "DescriptionId") VALUES
    (1, 0, 'OFF', 'Off', '1.0', 0, 0, 0, 3, 1, 201),
    (2, 3, 'IsetPI', 'Iset', '0.01', 1, 0, 1, 2, 3, 202),
    (3, 4, 'IactAF', 'Iact', '0.01', 1, 0, 2, 2, 3, 203),
    (4, 7, 'NsetPI', 'Nset', '1.0', 1, 0, 3, 1, 2, 204),
    (5, 8, 'NactAF', 'Nact', '1.0', 1, 0, 4, 1, 2, 205),
    (6, 65, 'DINW', 'DIN', '1.0', 0, 1, 5, 4, 1, 206),
    (7, 11, 'PsetPI', 'Pset', '1.0', 1, 0, 6, 3, 7, 207),
    (8, 12, 'PactAF', 'Pact', '1.0', 1, 0, 7, 3, 7, 208),
    (9, 66, 'APXSTA', 'Z', '1.0', 0, 0, 8, 3, 1, 209),
    (10, 67, 'CMMS', 'CMMS', '1.0', 0, 0, 9, 3, 1, 210);
INSERT INTO "LogicOscilloscopeSignals" ("Id", "IndexBS", "IndexSW", "BitNumber", "Abbreviation", "ShortNameEng", "DescriptionId") VALUES
    (1, 'p1', 65, 0, 'DI0', 'DI0', 301),
    (2, 'p2', 65, 1, 'DI1', 'DI1', 302);

-- The seeded value of each writable parameter is its factory default, but for the unit's own
-- converter, motor and serial number.
UPDATE "Parameters" SET "DefaultValue" = "Value" WHERE "ReadOnly" = 0 AND "Abbreviation" NOT IN ('DT', 'MT', 'SNH', 'SNL');
-- The Russian and Chinese names of the rows above, read in ru-RU and zh-CN.
UPDATE "Units" SET "NameRus" = '-', "NameZho" = '-' WHERE "Id" = 1;
UPDATE "Units" SET "NameRus" = 'об/мин', "NameZho" = '转/分' WHERE "Id" = 2;
UPDATE "Units" SET "NameRus" = 'А', "NameZho" = 'A' WHERE "Id" = 3;
UPDATE "Units" SET "NameRus" = 'В', "NameZho" = 'V' WHERE "Id" = 4;
UPDATE "Units" SET "NameRus" = 'Гц', "NameZho" = 'Hz' WHERE "Id" = 5;
UPDATE "Units" SET "NameRus" = '°C', "NameZho" = '°C' WHERE "Id" = 6;
UPDATE "Units" SET "NameRus" = 'инкр', "NameZho" = '脉冲' WHERE "Id" = 7;
UPDATE "UpdateConditions" SET "NameRus" = 'Только при выключенном сервоприводе', "NameZho" = '仅在伺服未使能时' WHERE "Id" = 1;
UPDATE "UpdateConditions" SET "NameRus" = 'После сброса', "NameZho" = '复位后' WHERE "Id" = 2;
UPDATE "UpdateConditions" SET "NameRus" = 'Немедленно', "NameZho" = '立即' WHERE "Id" = 3;
UPDATE "Details" SET "NameRus" = '1 - ток
2 - скорость
3 - положение', "NameZho" = '1 - 电流
2 - 速度
3 - 位置' WHERE "Id" = 1;
UPDATE "ParameterGroups" SET "NameRus" = 'Служебные', "NameZho" = '服务' WHERE "Id" = 1;
UPDATE "ParameterGroups" SET "NameRus" = 'Мониторинг', "NameZho" = '监控' WHERE "Id" = 2;
UPDATE "ParameterGroups" SET "NameRus" = 'Управление', "NameZho" = '控制' WHERE "Id" = 3;
UPDATE "ParameterGroups" SET "NameRus" = 'Функциональный генератор', "NameZho" = '函数发生器' WHERE "Id" = 4;
UPDATE "ParameterGroups" SET "NameRus" = 'Осциллограф', "NameZho" = '示波器' WHERE "Id" = 5;
UPDATE "ParameterGroups" SET "NameRus" = 'Фильтры', "NameZho" = '滤波器' WHERE "Id" = 6;
UPDATE "ParameterGroups" SET "NameRus" = 'Регулятор скорости', "NameZho" = '速度控制器' WHERE "Id" = 7;
UPDATE "StatusGroups" SET "NameRus" = 'Служебные', "NameZho" = '服务' WHERE "Id" = 1;
UPDATE "StatusGroups" SET "NameRus" = 'Состояние привода', "NameZho" = '驱动器状态' WHERE "Id" = 2;
UPDATE "StatusGroups" SET "NameRus" = 'Цифровые входы', "NameZho" = '数字输入' WHERE "Id" = 3;
UPDATE "StatusGroups" SET "NameRus" = 'Ошибки', "NameZho" = '错误' WHERE "Id" = 5;
UPDATE "StatusGroups" SET "NameRus" = 'Критические ошибки', "NameZho" = '严重错误' WHERE "Id" = 6;
UPDATE "StatusGroups" SET "NameRus" = 'Предупреждения', "NameZho" = '警告' WHERE "Id" = 7;
UPDATE "SignalGroups" SET "NameRus" = 'Скорость', "NameZho" = '速度' WHERE "Id" = 1;
UPDATE "SignalGroups" SET "NameRus" = 'Ток', "NameZho" = '电流' WHERE "Id" = 2;
UPDATE "SignalGroups" SET "NameRus" = 'Прочие', "NameZho" = '其他' WHERE "Id" = 3;
UPDATE "SignalGroups" SET "NameRus" = 'Цифровые', "NameZho" = '数字' WHERE "Id" = 4;
UPDATE "InstructionTypes" SET "NameRus" = 'Отключено', "NameZho" = '禁用' WHERE "Id" = 1;
UPDATE "InstructionTypes" SET "NameRus" = 'Программа (функциональный генератор)', "NameZho" = '程序（函数发生器）' WHERE "Id" = 2;
UPDATE "InstructionTypes" SET "NameRus" = 'Импульс/направление', "NameZho" = '脉冲/方向' WHERE "Id" = 3;
UPDATE "InstructionTypes" SET "NameRus" = 'Аналоговый вход', "NameZho" = '模拟输入' WHERE "Id" = 4;
UPDATE "SamplingRates" SET "NameRus" = '1000 Гц', "NameZho" = '1000 Hz' WHERE "Id" = 1;
UPDATE "SamplingRates" SET "NameRus" = '500 Гц', "NameZho" = '500 Hz' WHERE "Id" = 2;
UPDATE "SamplingRates" SET "NameRus" = '100 Гц', "NameZho" = '100 Hz' WHERE "Id" = 3;
UPDATE "Descriptions" SET "NameRus" = 'Тип преобразователя', "NameZho" = '变流器类型' WHERE "Id" = 1;
UPDATE "Descriptions" SET "NameRus" = 'Тип двигателя', "NameZho" = '电机类型' WHERE "Id" = 2;
UPDATE "Descriptions" SET "NameRus" = 'Версия аппаратного обеспечения', "NameZho" = '硬件版本' WHERE "Id" = 3;
UPDATE "Descriptions" SET "NameRus" = 'Версия встроенного ПО', "NameZho" = '固件版本' WHERE "Id" = 4;
UPDATE "Descriptions" SET "NameRus" = 'Версия программного обеспечения', "NameZho" = '软件版本' WHERE "Id" = 5;
UPDATE "Descriptions" SET "NameRus" = 'Серийный номер, старшее слово', "NameZho" = '序列号，高位字' WHERE "Id" = 6;
UPDATE "Descriptions" SET "NameRus" = 'Серийный номер, младшее слово', "NameZho" = '序列号，低位字' WHERE "Id" = 7;
UPDATE "Descriptions" SET "NameRus" = 'Слово состояния', "NameZho" = '状态字' WHERE "Id" = 8;
UPDATE "Descriptions" SET "NameRus" = 'Цифровые входы', "NameZho" = '数字输入' WHERE "Id" = 9;
UPDATE "Descriptions" SET "NameRus" = 'Ошибки', "NameZho" = '错误' WHERE "Id" = 10;
UPDATE "Descriptions" SET "NameRus" = 'Предупреждения', "NameZho" = '警告' WHERE "Id" = 11;
UPDATE "Descriptions" SET "NameRus" = 'Режим осциллографа: 0 - внутренний регистратор, 1 - синхронный', "NameZho" = '示波器模式：0 - 内部记录器，1 - 同步' WHERE "Id" = 12;
UPDATE "Descriptions" SET "NameRus" = 'Режим работы', "NameZho" = '运行模式' WHERE "Id" = 13;
UPDATE "Descriptions" SET "NameRus" = 'Интерфейс команд', "NameZho" = '指令接口' WHERE "Id" = 14;
UPDATE "Descriptions" SET "NameRus" = 'Режим включения', "NameZho" = '使能模式' WHERE "Id" = 15;
UPDATE "Descriptions" SET "NameRus" = 'Режим двигателя', "NameZho" = '电机模式' WHERE "Id" = 16;
UPDATE "Descriptions" SET "NameRus" = 'Инверсия цифровых входов', "NameZho" = '数字输入取反' WHERE "Id" = 17;
UPDATE "Descriptions" SET "NameRus" = 'Разрешение энкодера', "NameZho" = '编码器分辨率' WHERE "Id" = 18;
UPDATE "Descriptions" SET "NameRus" = 'Номинальная скорость двигателя', "NameZho" = '电机额定转速' WHERE "Id" = 19;
UPDATE "Descriptions" SET "NameRus" = 'Сглаживание команды скорости', "NameZho" = '速度指令平滑' WHERE "Id" = 20;
UPDATE "Descriptions" SET "NameRus" = 'Включение фильтра команды скорости', "NameZho" = '速度指令滤波器使能' WHERE "Id" = 21;
UPDATE "Descriptions" SET "NameRus" = 'Задание скорости', "NameZho" = '速度给定' WHERE "Id" = 22;
UPDATE "Descriptions" SET "NameRus" = 'Задание тока', "NameZho" = '电流给定' WHERE "Id" = 23;
UPDATE "Descriptions" SET "NameRus" = 'Задание момента', "NameZho" = '转矩给定' WHERE "Id" = 24;
UPDATE "Descriptions" SET "NameRus" = 'Задание положения', "NameZho" = '位置给定' WHERE "Id" = 25;
UPDATE "Descriptions" SET "NameRus" = 'Фактическая скорость', "NameZho" = '实际速度' WHERE "Id" = 26;
UPDATE "Descriptions" SET "NameRus" = 'Фактический ток', "NameZho" = '实际电流' WHERE "Id" = 27;
UPDATE "Descriptions" SET "NameRus" = 'Фактический момент', "NameZho" = '实际转矩' WHERE "Id" = 28;
UPDATE "Descriptions" SET "NameRus" = 'Фактическое положение', "NameZho" = '实际位置' WHERE "Id" = 29;
UPDATE "Descriptions" SET "NameRus" = 'Напряжение аналогового входа', "NameZho" = '模拟输入电压' WHERE "Id" = 30;
UPDATE "Descriptions" SET "NameRus" = 'Частота импульсного входа', "NameZho" = '脉冲输入频率' WHERE "Id" = 31;
UPDATE "Descriptions" SET "NameRus" = 'Ошибка положения', "NameZho" = '位置偏差' WHERE "Id" = 32;
UPDATE "Descriptions" SET "NameRus" = 'Напряжение звена постоянного тока', "NameZho" = '直流母线电压' WHERE "Id" = 33;
UPDATE "Descriptions" SET "NameRus" = 'Угол ротора', "NameZho" = '转子角度' WHERE "Id" = 34;
UPDATE "Descriptions" SET "NameRus" = 'Аналоговый выход A', "NameZho" = '模拟输出 A' WHERE "Id" = 35;
UPDATE "Descriptions" SET "NameRus" = 'Аналоговый выход B', "NameZho" = '模拟输出 B' WHERE "Id" = 36;
UPDATE "Descriptions" SET "NameRus" = 'Температура радиатора', "NameZho" = '散热器温度' WHERE "Id" = 37;
UPDATE "Descriptions" SET "NameRus" = 'Тип внутренней команды', "NameZho" = '内部指令类型' WHERE "Id" = 38;
UPDATE "Descriptions" SET "NameRus" = 'Число повторов внутренней команды', "NameZho" = '内部指令重复次数' WHERE "Id" = 39;
UPDATE "Descriptions" SET "NameRus" = 'Параметр 1 внутренней команды', "NameZho" = '内部指令参数 1' WHERE "Id" = 40;
UPDATE "Descriptions" SET "NameRus" = 'Параметр 2 внутренней команды', "NameZho" = '内部指令参数 2' WHERE "Id" = 41;
UPDATE "Descriptions" SET "NameRus" = 'Параметр 3 внутренней команды', "NameZho" = '内部指令参数 3' WHERE "Id" = 42;
UPDATE "Descriptions" SET "NameRus" = 'Параметр 4 внутренней команды', "NameZho" = '内部指令参数 4' WHERE "Id" = 43;
UPDATE "Descriptions" SET "NameRus" = 'Единица параметра 1 внутренней команды', "NameZho" = '内部指令参数 1 的单位' WHERE "Id" = 44;
UPDATE "Descriptions" SET "NameRus" = 'Единица параметра 2 внутренней команды', "NameZho" = '内部指令参数 2 的单位' WHERE "Id" = 45;
UPDATE "Descriptions" SET "NameRus" = 'Единица параметра 3 внутренней команды', "NameZho" = '内部指令参数 3 的单位' WHERE "Id" = 46;
UPDATE "Descriptions" SET "NameRus" = 'Единица параметра 4 внутренней команды', "NameZho" = '内部指令参数 4 的单位' WHERE "Id" = 47;
UPDATE "Descriptions" SET "NameRus" = 'Код частоты дискретизации регистратора', "NameZho" = '记录器采样率代码' WHERE "Id" = 48;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал канала 1', "NameZho" = '通道 1 信号' WHERE "Id" = 49;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал канала 2', "NameZho" = '通道 2 信号' WHERE "Id" = 50;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал канала 3', "NameZho" = '通道 3 信号' WHERE "Id" = 51;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал канала 4', "NameZho" = '通道 4 信号' WHERE "Id" = 52;
UPDATE "Descriptions" SET "NameRus" = 'Тип триггера', "NameZho" = '触发类型' WHERE "Id" = 53;
UPDATE "Descriptions" SET "NameRus" = 'Канал источника триггера', "NameZho" = '触发源通道' WHERE "Id" = 54;
UPDATE "Descriptions" SET "NameRus" = 'Уровень триггера', "NameZho" = '触发电平' WHERE "Id" = 55;
UPDATE "Descriptions" SET "NameRus" = 'Позиция триггера', "NameZho" = '触发位置' WHERE "Id" = 56;
UPDATE "Descriptions" SET "NameRus" = 'Записанная позиция триггера', "NameZho" = '已记录的触发位置' WHERE "Id" = 57;
UPDATE "Descriptions" SET "NameRus" = 'Код частоты дискретизации синхронного осциллографа', "NameZho" = '同步示波器采样率代码' WHERE "Id" = 58;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал синхронного канала 1', "NameZho" = '同步通道 1 信号' WHERE "Id" = 59;
UPDATE "Descriptions" SET "NameRus" = 'Сигнал синхронного канала 2', "NameZho" = '同步通道 2 信号' WHERE "Id" = 60;
UPDATE "Descriptions" SET "NameRus" = 'Тип фильтра 1', "NameZho" = '滤波器 1 类型' WHERE "Id" = 61;
UPDATE "Descriptions" SET "NameRus" = 'Частота фильтра 1', "NameZho" = '滤波器 1 频率' WHERE "Id" = 62;
UPDATE "Descriptions" SET "NameRus" = 'Добротность фильтра 1', "NameZho" = '滤波器 1 品质因数' WHERE "Id" = 63;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент усиления фильтра 1', "NameZho" = '滤波器 1 增益' WHERE "Id" = 64;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 0 фильтра 1', "NameZho" = '滤波器 1 分子系数 0' WHERE "Id" = 65;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 1 фильтра 1', "NameZho" = '滤波器 1 分子系数 1' WHERE "Id" = 66;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 2 фильтра 1', "NameZho" = '滤波器 1 分子系数 2' WHERE "Id" = 67;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент знаменателя 1 фильтра 1', "NameZho" = '滤波器 1 分母系数 1' WHERE "Id" = 68;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент знаменателя 2 фильтра 1', "NameZho" = '滤波器 1 分母系数 2' WHERE "Id" = 69;
UPDATE "Descriptions" SET "NameRus" = 'Тип фильтра 2', "NameZho" = '滤波器 2 类型' WHERE "Id" = 70;
UPDATE "Descriptions" SET "NameRus" = 'Частота фильтра 2', "NameZho" = '滤波器 2 频率' WHERE "Id" = 71;
UPDATE "Descriptions" SET "NameRus" = 'Добротность фильтра 2', "NameZho" = '滤波器 2 品质因数' WHERE "Id" = 72;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент усиления фильтра 2', "NameZho" = '滤波器 2 增益' WHERE "Id" = 73;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 0 фильтра 2', "NameZho" = '滤波器 2 分子系数 0' WHERE "Id" = 74;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 1 фильтра 2', "NameZho" = '滤波器 2 分子系数 1' WHERE "Id" = 75;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент числителя 2 фильтра 2', "NameZho" = '滤波器 2 分子系数 2' WHERE "Id" = 76;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент знаменателя 1 фильтра 2', "NameZho" = '滤波器 2 分母系数 1' WHERE "Id" = 77;
UPDATE "Descriptions" SET "NameRus" = 'Коэффициент знаменателя 2 фильтра 2', "NameZho" = '滤波器 2 分母系数 2' WHERE "Id" = 78;
UPDATE "Descriptions" SET "NameRus" = 'Питание включено', "NameZho" = '上电' WHERE "Id" = 101;
UPDATE "Descriptions" SET "NameRus" = 'Аппаратное включение', "NameZho" = '硬件使能' WHERE "Id" = 102;
UPDATE "Descriptions" SET "NameRus" = 'Сервопривод включён', "NameZho" = '伺服已使能' WHERE "Id" = 103;
UPDATE "Descriptions" SET "NameRus" = 'Сервопривод готов', "NameZho" = '伺服就绪' WHERE "Id" = 104;
UPDATE "Descriptions" SET "NameRus" = 'Движение начато', "NameZho" = '运动已开始' WHERE "Id" = 105;
UPDATE "Descriptions" SET "NameRus" = 'Движение выполняется', "NameZho" = '运动执行中' WHERE "Id" = 106;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 0', "NameZho" = '数字输入 0' WHERE "Id" = 107;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 1', "NameZho" = '数字输入 1' WHERE "Id" = 108;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 2', "NameZho" = '数字输入 2' WHERE "Id" = 109;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 3', "NameZho" = '数字输入 3' WHERE "Id" = 110;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 4', "NameZho" = '数字输入 4' WHERE "Id" = 111;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 5', "NameZho" = '数字输入 5' WHERE "Id" = 112;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 6', "NameZho" = '数字输入 6' WHERE "Id" = 113;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 7', "NameZho" = '数字输入 7' WHERE "Id" = 114;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 8', "NameZho" = '数字输入 8' WHERE "Id" = 115;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 9', "NameZho" = '数字输入 9' WHERE "Id" = 116;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 10', "NameZho" = '数字输入 10' WHERE "Id" = 117;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 11', "NameZho" = '数字输入 11' WHERE "Id" = 118;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 12', "NameZho" = '数字输入 12' WHERE "Id" = 119;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 13', "NameZho" = '数字输入 13' WHERE "Id" = 120;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 14', "NameZho" = '数字输入 14' WHERE "Id" = 121;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 15', "NameZho" = '数字输入 15' WHERE "Id" = 122;
UPDATE "Descriptions" SET "NameRus" = 'Перегрузка по току', "NameZho" = '过流' WHERE "Id" = 123;
UPDATE "Descriptions" SET "NameRus" = 'Аппаратная неисправность', "NameZho" = '硬件故障' WHERE "Id" = 124;
UPDATE "Descriptions" SET "NameRus" = 'Перегрев', "NameZho" = '过温' WHERE "Id" = 125;
UPDATE "Descriptions" SET "NameRus" = 'Нет сигнала', "NameZho" = '无信号' WHERE "Id" = 201;
UPDATE "Descriptions" SET "NameRus" = 'Задание тока', "NameZho" = '电流给定' WHERE "Id" = 202;
UPDATE "Descriptions" SET "NameRus" = 'Фактический ток', "NameZho" = '实际电流' WHERE "Id" = 203;
UPDATE "Descriptions" SET "NameRus" = 'Задание скорости', "NameZho" = '速度给定' WHERE "Id" = 204;
UPDATE "Descriptions" SET "NameRus" = 'Фактическая скорость', "NameZho" = '实际速度' WHERE "Id" = 205;
UPDATE "Descriptions" SET "NameRus" = 'Цифровые входы', "NameZho" = '数字输入' WHERE "Id" = 206;
UPDATE "Descriptions" SET "NameRus" = 'Задание положения', "NameZho" = '位置给定' WHERE "Id" = 207;
UPDATE "Descriptions" SET "NameRus" = 'Фактическое положение', "NameZho" = '实际位置' WHERE "Id" = 208;
UPDATE "Descriptions" SET "NameRus" = 'Состояние сигнала Z энкодера', "NameZho" = '编码器 Z 信号状态' WHERE "Id" = 209;
UPDATE "Descriptions" SET "NameRus" = 'Состояние коммутации', "NameZho" = '换相状态' WHERE "Id" = 210;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 0', "NameZho" = '数字输入 0' WHERE "Id" = 301;
UPDATE "Descriptions" SET "NameRus" = 'Цифровой вход 1', "NameZho" = '数字输入 1' WHERE "Id" = 302;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Выкл', "ShortNameZho" = '关' WHERE "Id" = 1;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Iset', "ShortNameZho" = 'Iset' WHERE "Id" = 2;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Iact', "ShortNameZho" = 'Iact' WHERE "Id" = 3;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Nset', "ShortNameZho" = 'Nset' WHERE "Id" = 4;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Nact', "ShortNameZho" = 'Nact' WHERE "Id" = 5;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'DIN', "ShortNameZho" = 'DIN' WHERE "Id" = 6;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Pset', "ShortNameZho" = 'Pset' WHERE "Id" = 7;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Pact', "ShortNameZho" = 'Pact' WHERE "Id" = 8;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'Z', "ShortNameZho" = 'Z' WHERE "Id" = 9;
UPDATE "OscilloscopeSignals" SET "ShortNameRus" = 'CMMS', "ShortNameZho" = 'CMMS' WHERE "Id" = 10;
UPDATE "LogicOscilloscopeSignals" SET "ShortNameRus" = 'DI0', "ShortNameZho" = 'DI0' WHERE "Id" = 1;
UPDATE "LogicOscilloscopeSignals" SET "ShortNameRus" = 'DI1', "ShortNameZho" = 'DI1' WHERE "Id" = 2;

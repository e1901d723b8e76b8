-- The tables that the PDF data sheet reads, for a SQLite database behind the DBA stand-in.
-- Dimensions are in metres; the four attributes are those the data sheet asks for.
CREATE TABLE LS_Attribute (AttributeID INTEGER PRIMARY KEY, ReplicationID TEXT NOT NULL);
CREATE TABLE LS_AttributeValues (ArticleNodeID INTEGER NOT NULL, AttributeID INTEGER NOT NULL, SingleValue REAL);
CREATE TABLE LS_MountingType (MountingType INTEGER NOT NULL, LandenoDefined INTEGER NOT NULL, LangID INTEGER NOT NULL, Name TEXT NOT NULL);

INSERT INTO LS_Attribute (AttributeID, ReplicationID) VALUES
    (1, '4ff360bf30b2442ea7046b50ac672eb3'),
    (2, 'f541a542d25944b695e494d970e1c7d9'),
    (3, '3e76e2c678d54090ad506d147a37df5e'),
    (4, '9e40b171b6f840afa4bb35c3de401aa3');

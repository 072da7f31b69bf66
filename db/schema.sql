-- Schema of the exam database (T-SQL for SQL Server): just the tables and columns that this code
-- reads or writes. Ids are int; an IDENTITY where the pages insert without an id; flags that the
-- pages write back as numbers are int (a bit would read back as True/False); marks are float;
-- dates are datetime; text is nvarchar. The SQL Server stand-in (stubs/SqlServer) runs it in SQLite.

CREATE TABLE WareHouse (
    wh_id int NOT NULL PRIMARY KEY,
    wh_alias nvarchar(255) NULL
);

CREATE TABLE QGroup (
    qgroup_id int NOT NULL PRIMARY KEY,
    qgroup_PERM int NULL,
    qgroup_img nvarchar(500) NULL,
    qgroup_locked int NULL
);

CREATE TABLE Question (
    question_id int NOT NULL PRIMARY KEY,
    qgroup_id int NULL,
    wh_id int NULL,
    question_code nvarchar(50) NULL,
    question_type nvarchar(50) NULL,
    question_locked int NULL,
    question_solution nvarchar(max) NULL,
    question_mix1 nvarchar(max) NULL,
    question_mix2 nvarchar(max) NULL,
    question_mix3 nvarchar(max) NULL
);

CREATE TABLE QuestionSolution (
    question_id int NOT NULL PRIMARY KEY,
    question_solution nvarchar(max) NULL,
    wh_id int NULL,
    question_code nvarchar(50) NULL
);

CREATE TABLE Class (
    class_id int NOT NULL PRIMARY KEY,
    class_name nvarchar(255) NULL,
    class_terminated int NULL,
    office_site nvarchar(50) NULL
);

-- std_DOB is text: the pages print it as it is stored.
CREATE TABLE Student (
    std_id int NOT NULL PRIMARY KEY,
    std_userName nvarchar(50) NULL,
    std_firstName nvarchar(50) NULL,
    std_lastName nvarchar(100) NULL,
    std_DOB nvarchar(20) NULL,
    std_gender int NULL,
    std_password nvarchar(50) NULL,
    class_id int NULL
);

CREATE TABLE Subject (
    subj_id int NOT NULL PRIMARY KEY,
    subj_name nvarchar(255) NULL,
    subj_markConversionRule nvarchar(1000) NULL,
    subj_catRule nvarchar(1000) NULL
);

CREATE TABLE PaperBasedTest (
    pbt_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    subj_id int NULL,
    pbt_description nvarchar(500) NULL,
    pbt_NOR int NULL,
    pbt_year int NULL,
    pbt_semester int NULL,
    pbt_online int NULL,
    pbt_locked int NULL,
    pbt_registerAllowed int NULL,
    pbt_free int NULL,
    pbt_ELChanged int NULL,
    pbt_date datetime NULL,
    pbt_session int NULL
);

CREATE TABLE Punishment (
    punishment_id int NOT NULL PRIMARY KEY,
    punishment_title nvarchar(255) NULL,
    test_forbidden int NULL,
    mark_substractionType int NULL,
    mark_substractionAmount float NULL
);

CREATE TABLE PBT_Tester (
    pbt_id int NOT NULL,
    std_id int NOT NULL,
    pb_TQID int NULL,
    answerOfTester nvarchar(max) NULL,
    orgMark float NULL,
    maxMark float NULL,
    time_left int NULL,
    test_time datetime NULL,
    forbidden int NULL,
    punishment_id int NULL,
    punishment_reason nvarchar(1000) NULL,
    test_part_id int NULL,
    test_part_time_left int NULL,
    client_ip nvarchar(50) NULL,
    last_save datetime NULL,
    n_login int NULL,
    result_printed int NULL,
    test_room int NULL,
    PRIMARY KEY (pbt_id, std_id)
);

CREATE TABLE Lecturer (
    lecturer_id int NOT NULL PRIMARY KEY,
    lecturer_username nvarchar(50) NULL,
    lecturer_realName nvarchar(100) NULL,
    lecturer_acadamic nvarchar(100) NULL,
    office_site nvarchar(50) NULL,
    lecturer_type nvarchar(10) NULL
);

CREATE TABLE AccessRight (
    subj_id int NOT NULL,
    lecturer_id int NOT NULL,
    update_question_format int NULL,
    PRIMARY KEY (subj_id, lecturer_id)
);

CREATE TABLE ReqFormat (
    rf_id int NOT NULL PRIMARY KEY,
    rf_title nvarchar(500) NULL
);

CREATE TABLE ReqFormatGroup (
    rfg_id int NOT NULL PRIMARY KEY,
    rfg_title nvarchar(500) NULL
);

CREATE TABLE TQTemplate (
    tqt_id int NOT NULL PRIMARY KEY,
    tqt_title nvarchar(255) NULL
);

CREATE TABLE TestQuestionGroup (
    tqg_id int NOT NULL PRIMARY KEY,
    tqg_title nvarchar(255) NULL,
    tqt_id int NULL,
    tqg_creator int NULL,
    subj_id int NULL
);

CREATE TABLE TestQuestion (
    tq_id int NOT NULL PRIMARY KEY,
    tqg_id int NULL
);

CREATE TABLE PB_TQ (
    pb_TQID int NOT NULL PRIMARY KEY,
    tq_id int NULL
);

CREATE TABLE PB_TQ_Question (
    pb_TQID int NOT NULL
);

CREATE TABLE PB_TQ_QGroup (
    pb_TQID int NOT NULL
);

CREATE TABLE TestRoomSettings (
    pbt_id int NOT NULL,
    room_sn int NOT NULL,
    room_secretKey nvarchar(50) NULL,
    room_monitor1 nvarchar(100) NULL,
    room_monitor2 nvarchar(100) NULL,
    PRIMARY KEY (pbt_id, room_sn)
);

CREATE TABLE ThesisAnswer (
    ta_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    pbt_id int NULL,
    std_id int NULL,
    question_sn int NULL,
    question_id int NULL,
    ta_textAnswer nvarchar(max) NULL,
    tq_id int NULL,
    pb_TQID int NULL
);

CREATE TABLE News (
    news_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    news_title nvarchar(500) NULL,
    news_content nvarchar(max) NULL,
    news_date datetime NULL
);

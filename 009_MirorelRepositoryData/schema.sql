-- MariaDB/MySQL schema of Mirorel.Repository.Data (009): the tables behind acc, commit_history and change_log.
-- Key columns follow each model's ModelAttribute: acc(acc_id), commit_history(cmt_id), change_log(cmt_id,path).
CREATE TABLE IF NOT EXISTS `acc` (
  `acc_id` VARCHAR(64) NOT NULL,
  `acc_name` VARCHAR(128) NULL,
  `repo_base` VARCHAR(512) NULL,
  PRIMARY KEY (`acc_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `commit_history` (
  `cmt_id` VARCHAR(64) NOT NULL,
  `acc_id` VARCHAR(64) NULL,
  `cmt_time` DATETIME NULL,
  `remarks` TEXT NULL,
  `path` VARCHAR(512) NULL,
  `add_num` INT NULL,
  `del_num` INT NULL,
  `chg_num` INT NULL,
  PRIMARY KEY (`cmt_id`),
  KEY `ix_commit_history_acc_id` (`acc_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `change_log` (
  `cmt_id` VARCHAR(64) NOT NULL,
  `path` VARCHAR(512) NOT NULL,
  `isfile` TINYINT(1) NULL,
  `f_id` VARCHAR(64) NULL,
  `act` VARCHAR(32) NULL,
  PRIMARY KEY (`cmt_id`, `path`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

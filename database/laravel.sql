-- Schema of the database laravel that the desk's laravelContext maps.
CREATE TABLE devs (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL
);

CREATE TABLE tickets (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    date DATETIME(6) NOT NULL,
    object VARCHAR(255) NOT NULL,
    dev_id BIGINT NOT NULL,
    status VARCHAR(255) NOT NULL,
    priority VARCHAR(255) NOT NULL,
    created_at DATETIME(6) NULL,
    updated_at DATETIME(6) NULL,
    FOREIGN KEY (dev_id) REFERENCES devs (id)
);

CREATE TABLE ticket_histories (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ticket_id BIGINT NOT NULL,
    date DATETIME(6) NOT NULL,
    action VARCHAR(255) NOT NULL,
    previous_value BIGINT NULL,
    new_value BIGINT NULL,
    FOREIGN KEY (ticket_id) REFERENCES tickets (id) ON DELETE CASCADE,
    FOREIGN KEY (previous_value) REFERENCES devs (id),
    FOREIGN KEY (new_value) REFERENCES devs (id)
);

INSERT INTO devs (name) VALUES ('Mario Rossi'), ('Giulia Bianchi');

# Sourced by start.sh and test.sh: installs what is missing (MariaDB, libgdiplus), starts MariaDB,
# gives the app its database user, builds the solution, and starts the stand-in server of stubs/.
set -e
cd "$(dirname "${BASH_SOURCE[0]}")/.."

missing=""
dpkg -s mariadb-server >/dev/null 2>&1 || missing="$missing mariadb-server"
dpkg -s libgdiplus >/dev/null 2>&1 || missing="$missing libgdiplus"
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

mariadb-admin ping >/dev/null 2>&1 || service mariadb start
for i in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
mariadb -e "CREATE USER IF NOT EXISTS 'offroad'@'localhost' IDENTIFIED BY 'offroad';
            GRANT ALL PRIVILEGES ON \`offroad%\`.* TO 'offroad'@'localhost';"

dotnet build CrossCountry.sln

# start_stand_in PORT FOLDER: the WeChat API and object-storage stand-in on 127.0.0.1:PORT.
start_stand_in() {
    dotnet run --no-build --project stubs/WeChatStandIn --urls "http://127.0.0.1:$1" --StoreFolder "$2" --Logging:LogLevel:Default=Warning &
    STAND_IN_PID=$!
    trap 'kill $STAND_IN_PID 2>/dev/null' EXIT
    for i in $(seq 30); do (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return; sleep 1; done
    echo "the stand-in did not start on port $1" >&2
    return 1
}
